// Stand-in for UnityEngine.RectTransform (Unity engine).
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        internal RectTransform()
        {
        }

        public Vector2 sizeDelta { get; set; }

        internal override void CopyTo(Transform target)
        {
            base.CopyTo(target);
            if (target is RectTransform rect)
            {
                rect.sizeDelta = sizeDelta;
            }
        }
    }
}
