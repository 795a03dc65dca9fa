using System;

namespace WelveRa.DataModel
{
    /// <summary>
    /// Camera zoom distance limits of a case.
    /// </summary>
    [Serializable]
    public class Range
    {
        public float Min;
        public float Max;

        public Range()
        {
        }

        public Range(float min, float max)
        {
            Min = min;
            Max = max;
        }
    }
}
