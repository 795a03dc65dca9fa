// Stand-in for UnityEngine.AnimationCurve (Unity engine): a two-key Hermite curve, clamped outside its keys.
namespace UnityEngine
{
    public class AnimationCurve
    {
        private readonly float _timeStart;
        private readonly float _valueStart;
        private readonly float _timeEnd;
        private readonly float _valueEnd;
        private readonly float _tangent;

        private AnimationCurve(float timeStart, float valueStart, float timeEnd, float valueEnd, float tangent)
        {
            _timeStart = timeStart;
            _valueStart = valueStart;
            _timeEnd = timeEnd;
            _valueEnd = valueEnd;
            _tangent = tangent;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            var tangent = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(timeStart, valueStart, timeEnd, valueEnd, tangent);
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(timeStart, valueStart, timeEnd, valueEnd, 0f);
        }

        public float Evaluate(float time)
        {
            var duration = _timeEnd - _timeStart;
            if (duration <= 0f)
            {
                return time < _timeEnd ? _valueStart : _valueEnd;
            }

            var s = Mathf.Clamp01((time - _timeStart) / duration);
            var s2 = s * s;
            var s3 = s2 * s;
            var tangentPart = (s3 - 2f * s2 + s + s3 - s2) * duration * _tangent;
            return (2f * s3 - 3f * s2 + 1f) * _valueStart + (3f * s2 - 2f * s3) * _valueEnd + tangentPart;
        }
    }
}
