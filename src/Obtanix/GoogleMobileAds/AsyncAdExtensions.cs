/*
 * Callback-style helpers over IAsyncAd's observable ShowAsync: one subscribes with optional close
 * and error handlers, and the other wraps that in an iterator for Unity coroutines.
 */
using System;
using System.Collections;
using UniRx;


namespace Obtanix.GoogleMobileAds
{
    public static class AsyncAdExtensions
    {
        public static IEnumerator ShowAsIterator<T>(this IAsyncAd<T> target, Action<T> onClosed = null, Action<Exception> onError = null)
        {
            // Set by the first value or by an error; the loop below yields one frame at a time
            // until then.
            var finish = false;
            target.Show(value =>
            {
                finish = true;
                if (onClosed != null)
                {
                    onClosed(value);
                }
            }, ex =>
            {
                finish = true;
                if (onError != null)
                {
                    onError(ex);
                }
            });

            while (!finish)
            {
                yield return null;
            }
        }

        public static void Show<T>(this IAsyncAd<T> target, Action<T> onClosed = null, Action<Exception> onError = null)
        {
            // Null handlers are skipped, so the show still runs when the caller passes neither.
            target.ShowAsync().Subscribe(value =>
            {
                if (onClosed != null)
                {
                    onClosed(value);
                }
            }, ex =>
            {
                if (onError != null)
                {
                    onError(ex);
                }
            });
        }
    }
}
