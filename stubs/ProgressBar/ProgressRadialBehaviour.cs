// Stand-in for the ProgressBar asset's ProgressRadialBehaviour: a radial bar's value, 0..100 (nothing drawn).
using UnityEngine;

namespace ProgressBar
{
    public class ProgressRadialBehaviour : MonoBehaviour
    {
        float m_Value;

        public float Value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp(value, 0f, 100f); }
        }

        public void IncrementValue(float inc)
        {
            Value += inc;
        }
    }
}
