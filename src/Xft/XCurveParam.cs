/*
 * Evaluates Curve01 at time / TimeLen and scales the result by MaxValue, with WrapType choosing
 * how times past TimeLen map back into 0 to 1; TimeLen must be non-zero.
 */
using UnityEngine;

namespace Xft
{
    [System.Serializable]
    public class XCurveParam
    {
        [SerializeField]
        public WRAP_TYPE WrapType;

        [SerializeField]
        public float MaxValue = 1;

        [SerializeField]
        public float TimeLen = 1;

        [SerializeField]
        public AnimationCurve Curve01 = new AnimationCurve(new Keyframe[] { new Keyframe(0, 0), new Keyframe(1, 1) });

        public float Evaluate(float time)
        {
            float t = time / TimeLen;
            if (t > 1)
            {
                if (WrapType == WRAP_TYPE.ONCE)
                {
                    t = 1;
                }
                else if (WrapType == WRAP_TYPE.LOOP)
                {
                    // LOOP keeps the fractional part: t 2.3 uses 0.3.
                    int v = Mathf.FloorToInt(t);
                    t = t - v;
                }
                else//PINGPONG
                {
                    int v = Mathf.CeilToInt(t);
                    int v2 = Mathf.FloorToInt(t);
                    // PINGPONG runs backward when the ceiling is even: t 1.3 gives 0.7, and t 2.3
                    // gives 0.3.
                    if (v % 2 == 0)
                    {
                        t = v - t;
                    }
                    else
                    {
                        t = t - v2;
                    }
                }
            }
            return Curve01.Evaluate(t) * MaxValue;
        }
    }
}
