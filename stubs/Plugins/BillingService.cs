// Stand-in for the store's billing service; it does the plain thing only: unpaid, every request fails (on the next frame) unless a test sets it otherwise.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Answers on the next frame, as a store does later. Product requests fail until SetProducts;
/// purchases fail until SetPurchaseResult; Reset puts both back.
/// </summary>
public static class BillingService
{
    public enum PurchaseResult { Fail, Succeed, Cancel }

    private static Dictionary<string, string> _prices;
    private static PurchaseResult _purchaseResult = PurchaseResult.Fail;
    private static Answerer _answerer;

    /// <summary>
    /// Gives the prices of the requested ids that are known (all known ones if ids is null).
    /// </summary>
    public static void RequestProducts(string[] ids, Action<Dictionary<string, string>> onLoaded, Action<string> onFailed)
    {
        Later(() => AnswerProducts(ids, onLoaded, onFailed));
    }

    public static void Purchase(string id, Action<string> onDone, Action onCancelled, Action<string> onFailed)
    {
        Later(() => AnswerPurchase(id, onDone, onCancelled, onFailed));
    }

    private static void AnswerProducts(string[] ids, Action<Dictionary<string, string>> onLoaded, Action<string> onFailed)
    {
        if (_prices == null)
        {
            Debug.Log("Billing: product request failed (unpaid)");
            if (onFailed != null) onFailed("billing unavailable");
            return;
        }

        Dictionary<string, string> result = new Dictionary<string, string>();
        foreach (KeyValuePair<string, string> p in _prices)
        {
            if (ids == null || Array.IndexOf(ids, p.Key) >= 0)
            {
                result[p.Key] = p.Value;
            }
        }
        Debug.Log("Billing: " + result.Count + " products loaded");
        if (onLoaded != null) onLoaded(result);
    }

    private static void AnswerPurchase(string id, Action<string> onDone, Action onCancelled, Action<string> onFailed)
    {
        switch (_purchaseResult)
        {
            case PurchaseResult.Succeed:
                Debug.Log("Billing: purchased " + id);
                if (onDone != null) onDone(id);
                break;
            case PurchaseResult.Cancel:
                Debug.Log("Billing: purchase of " + id + " cancelled");
                if (onCancelled != null) onCancelled();
                break;
            default:
                Debug.Log("Billing: purchase of " + id + " failed (unpaid)");
                if (onFailed != null) onFailed("billing unavailable");
                break;
        }
    }

    /// <summary>For tests: product requests succeed with these prices (id to price text).</summary>
    public static void SetProducts(Dictionary<string, string> prices)
    {
        _prices = prices == null ? null : new Dictionary<string, string>(prices);
    }

    /// <summary>For tests: how every later purchase ends.</summary>
    public static void SetPurchaseResult(PurchaseResult result)
    {
        _purchaseResult = result;
    }

    public static void Reset()
    {
        _prices = null;
        _purchaseResult = PurchaseResult.Fail;
    }

    private static void Later(Action answer)
    {
        if (_answerer == null)
        {
            GameObject go = new GameObject("BillingService");
            UnityEngine.Object.DontDestroyOnLoad(go);
            _answerer = go.AddComponent<Answerer>();
        }
        _answerer.pending.Add(new KeyValuePair<int, Action>(Time.frameCount, answer));
    }

    /// <summary>
    /// Gives the answers asked for in an earlier frame.
    /// </summary>
    private class Answerer : MonoBehaviour
    {
        public List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

        private void Update()
        {
            KeyValuePair<int, Action>[] answers = pending.FindAll(p => p.Key < Time.frameCount).ToArray();
            pending.RemoveAll(p => p.Key < Time.frameCount);
            foreach (KeyValuePair<int, Action> answer in answers)
            {
                answer.Value();
            }
        }
    }
}
