using UnityEngine;

/// <summary>
/// The game's shared art: the prop button's sprites, one at each PropType's index.
/// </summary>
public class XGlobal : MonoBehaviour
{
    public static XGlobal instance;
    public Sprite[] propImgs;

    void Awake()
    {
        instance = this;
    }
}
