/*
 * Plays the sound named in tapSoundName through the shared audio player whenever this element is
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UITapSound : UnityEngine.MonoBehaviour, IPointerClickHandler  
{
	public string tapSoundName;

	public void OnPointerClick(PointerEventData eventData)
	{
		AudioPlayer.instance.playSound(tapSoundName);
	}
}
