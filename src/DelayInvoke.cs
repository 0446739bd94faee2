using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs an action after a delay: as a coroutine on the host, so that it ends with the host, or on
/// one kept runner when there is no host.
/// </summary>
public class DelayInvoke : MonoBehaviour
{
    private static GameObject runner;

    public static void delayDo(Action action, float delay, GameObject host = null)
    {
        if (host == null)
        {
            if (runner == null)
            {
                runner = new GameObject("DelayInvoke");
            }
            host = runner;
        }
        DelayInvoke invoker = host.GetComponent<DelayInvoke>();
        if (invoker == null)
        {
            invoker = host.AddComponent<DelayInvoke>();
        }
        invoker.StartCoroutine(Delay(action, delay));
    }

    private static IEnumerator Delay(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action();
    }
}
