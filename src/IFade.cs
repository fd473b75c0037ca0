/*
 * Contract to fade in or out, either directly or as enumerators for coroutines.
 */
using System.Collections;

public interface IFade {
    void FadeIn();
    void FadeOut();
    IEnumerator FadeInCoroutine();
    IEnumerator FadeOutCoroutine();
}
