using WelveRa.DataModel.CaseElements;
using UnityEngine;
using UnityEngine.UI;

namespace WelveRa.UI.NavigationView
{
    /// <summary>
    /// World-space poster showing an info element's header and body at the element's pose.
    /// </summary>
    internal sealed class InfoElementPoster : MonoBehaviour
    {
        [SerializeField] private Text _header;
        [SerializeField] private Text _body;

        public void SetContent(IInfoElement infoElement)
        {
            _header.text = infoElement.GetHeader();
            _body.text = infoElement.GetBody();
            transform.position = infoElement.GetPosition();
            transform.rotation = infoElement.GetRotation();
        }
    }
}
