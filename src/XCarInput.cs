using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's prop button.
/// </summary>
public class XCarInput : MonoBehaviour
{
    public void ChangeSprite(Sprite sprite)
    {
        GetComponent<Image>().sprite = sprite;
    }
}
