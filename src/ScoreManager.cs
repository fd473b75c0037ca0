/*
 * Counts both players' points. Each point also sets the other player's dropLine flag on
 * SnarlyRemarks, which is looked up again whenever the cached one is null or destroyed.
 */
using UnityEngine;

public class ScoreManager : BaseManager<ScoreManager>
{
    public int playerOneScore;
    public int playerTwoScore;

    protected SnarlyRemarks remarks;

    public void AddPointPlayerOne()
    {
        playerOneScore += 1;
        if (remarks == null || remarks.gameObject == null)
            remarks = FindObjectOfType<SnarlyRemarks>();
        remarks.dropLineP2 = true;
    }

    public void AddPointPlayerTwo()
    {
        playerTwoScore += 1;
        if (remarks == null || remarks.gameObject == null)
            remarks = FindObjectOfType<SnarlyRemarks>();
        remarks.dropLineP1 = true;
    }
}
