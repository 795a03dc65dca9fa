// Stand-in for UnityEngine.LineRenderer (Unity engine).
namespace UnityEngine
{
    /// <summary>
    /// This stub always holds exactly two positions and has no positionCount, unlike Unity, where
    /// the count can be set.
    /// </summary>
    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] _positions = new Vector3[2];

        public float widthMultiplier { get; set; } = 1f;

        public Vector3 GetPosition(int index) => _positions[index];

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
    }
}
