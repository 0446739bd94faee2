// Stand-in for the Unity engine (not Unity's code): the UI Image and the click handler interface.
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);

        public RectTransform rectTransform
        {
            get { return GetComponent<RectTransform>(); }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
