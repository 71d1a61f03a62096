// Stand-in for Unity's MonoBehaviour: the base of every script, with coroutines and Invoke.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo m = Host.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            Coroutine c = Host.StartCoroutine(this, (IEnumerator)m.Invoke(this, value == null ? new object[0] : new[] { value }));
            if (c != null) c.methodName = methodName;
            return c;
        }
        public void StopCoroutine(Coroutine routine) { Host.StopCoroutines(this, c => c == routine); }
        public void StopCoroutine(IEnumerator routine) { Host.StopCoroutines(this, c => c.Runs(routine)); }
        public void StopCoroutine(string methodName) { Host.StopCoroutines(this, c => c.methodName == methodName); }
        public void StopAllCoroutines() { Host.StopCoroutines(this, c => true); }

        public void Invoke(string methodName, float time) { StartCoroutine(InvokeLater(methodName, time, -1f)); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { StartCoroutine(InvokeLater(methodName, time, repeatRate)); }
        public void CancelInvoke() { Host.StopCoroutines(this, c => c.invokeName != null); }
        public void CancelInvoke(string methodName) { Host.StopCoroutines(this, c => c.invokeName == methodName); }
        public bool IsInvoking(string methodName) { return Host.HasCoroutine(this, c => c.invokeName == methodName); }

        IEnumerator InvokeLater(string methodName, float time, float repeatRate)
        {
            Host.CurrentCoroutine.invokeName = methodName;
            yield return new WaitForSeconds(time);
            do
            {
                Host.Invoke(this, methodName);
                if (repeatRate >= 0f) yield return new WaitForSeconds(repeatRate);
            } while (repeatRate >= 0f);
        }

        public static void print(object message) { Debug.Log(message); }
    }
}
