/*
 * Bobs the object between Ymin and Ymax while driving it back and forth in x, turning around at
 * Xmin and Xmax. Start places it at Xpos, Ypos, Zpos, and Update then advances the bob and the
 * horizontal move each frame.
 */
using UnityEngine;

public class BoatMovement : MonoBehaviour
{
    public float Ypos;
    public float Xpos;
    public float Zpos;
    GameObject boat;
    public float Xmin;
    public float Xmax;
    public float Ymin;
    public float Ymax;
    public float waitAmount;
    public bool canMoveLeft = true;
    public bool canMoveRight;
    public float moveSpeedX;
    public float moveSpeedY;
    Vector3 moveLeft;
    Vector3 moveRight;
    bool moveUp = true;
    public float treshold;

    // Start is called before the first frame update
    void Start()
    {
        boat = this.gameObject;

        boat.transform.position = new Vector3(Xpos, Ypos, Zpos);
    }

    // Update is called once per frame
    void Update()
    {
        // The targets sit one and a half screen widths out, so the boat keeps going until the x
        // bounds flip it. They use this frame's Ypos and Zpos, so the step follows x.
        moveLeft = new Vector3(-Screen.width * 1.5f, Ypos, Zpos);
        moveRight = new Vector3(Screen.width * 1.5f, Ypos, Zpos);
        if (moveUp)
        {
            Ypos += Time.deltaTime * moveSpeedY;
        }
        if (Ypos >= Ymax)
        {
            moveUp = false;
        }
        // On the frame Ypos first reaches Ymax, the rise above and this fall both run and cancel
        // out.
        if (!moveUp)
        {
            Ypos -= Time.deltaTime * moveSpeedY;
        }
        if (Ypos <= Ymin)
        {
            moveUp = true;
        }
        Vector3 bobPosition = boat.transform.position;
        bobPosition.y = Ypos;
        boat.transform.position = bobPosition;

        if (boat.transform.position.x < Xmin)
        {
            canMoveRight = true;
            canMoveLeft = false;
        }
        if (boat.transform.position.x > Xmax)
        {
            canMoveLeft = true;
            canMoveRight = false;
        }

        // If both flags are set, this branch clears canMoveRight, so left wins. Stepping stops
        // once the boat is within treshold of the target.
        if (canMoveLeft)
        {
            canMoveRight = false;

            boat.transform.rotation = Quaternion.Euler(0, 90, 0);

            Vector3 diff = moveLeft - boat.transform.position;
            if (diff.magnitude > treshold)
            {
                diff.Normalize();

                boat.transform.position = boat.transform.position + (diff * moveSpeedX * Time.deltaTime);
            }

        }

        if (canMoveRight)
        {
            canMoveLeft = false;
            boat.transform.rotation = Quaternion.Euler(0, 270, 0);

            Vector3 diff = moveRight - boat.transform.position;
            if (diff.magnitude > treshold)
            {
                diff.Normalize();

                boat.transform.position = boat.transform.position + (diff * moveSpeedX * Time.deltaTime);
            }
        }
    }
}
