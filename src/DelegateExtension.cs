/*
 * Logs the delegate's method name, then one line naming the target type of each invocation-list
 * entry. A null delegate logs nothing.
 */
using UnityEngine;
using System;

public static class DelegateExtension
{
    public static void PrintList(this Delegate action)
    {
        if (action != null)
        {
            string result = action.Method.Name + "\n";
            foreach (Delegate d in action.GetInvocationList())
            {

                result += "-> " + (d.Target != null ? d.Target.GetType() : d.Method.DeclaringType) + "\n";
            }
            Debug.Log(result);
        }
    }
}
