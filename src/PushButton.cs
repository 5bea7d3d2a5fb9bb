/*
 * Runs a GUI button from mouse callbacks. A counter (0 normal, 1 hover, 2 pressed) picks the
 * colour set on its own GUITexture and every texture in alsoChangeColorOn. Releasing while pressed
 * sends message to messagee.
 */
using UnityEngine;

public class PushButton : MonoBehaviour {
	public Color normalColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	public Color hoverColor = new Color(144.0f/255.0f, 138.0f/255.0f, 138.0f/255.0f, 0.5f);
	public Color pressedColor = new Color(103.0f/255.0f, 103.0f/255.0f, 103.0f/255.0f, 0.5f);

	public GameObject messagee;
	public string message = "ButtonPressed";

	public GUITexture[] alsoChangeColorOn;

	private int state = 0;

	public void OnMouseEnter () {
		state++;
		UpdateColor();
	}

	public void OnMouseDown () {
		state++;
		UpdateColor();
	}

	public void OnMouseUp () {
		// Post-decrement: the message fires only if state was 2 (hovered and pressed), leaving
		// state 1. A release after the pointer left only lowers the count.
		if(state-- == 2) {
			if(messagee)
				messagee.SendMessage(message, gameObject, SendMessageOptions.DontRequireReceiver);
		} else if(state < 0) {
			state = 0;
		}
		UpdateColor();
	}

	public void OnMouseExit () {
		if (state > 0) state--;
		UpdateColor();
	}

	public void UpdateColor() {
		switch(state) {
		case 0:
			UpdateAllalsoChangeColorOn(normalColor);
			break;
		case 1:
			UpdateAllalsoChangeColorOn(hoverColor);
			break;
		case 2:
			UpdateAllalsoChangeColorOn(pressedColor);
			break;
		default:
			// An out-of-range count resets to 0 without recolouring on this call.
			state = 0;
			break;
		}
	}

	public void UpdateAllalsoChangeColorOn (Color color) {
		if(guiTexture != null)
			guiTexture.color = color;
		foreach(GUITexture otherTex in alsoChangeColorOn)
			otherTex.color = color;
	}


	/// <summary>
	/// Clears any hover or pressed state left from before the button was disabled.
	/// </summary>
	public void OnEnable () {
		state=0;
		UpdateColor();
	}

	public void Main () {
		if(guiTexture)
			guiTexture.color = normalColor;
		foreach(GUITexture otherTex in alsoChangeColorOn)
			otherTex.color = normalColor;

		// With no messagee assigned, falls back to the object named *Managers.
		if(!messagee) messagee = GameObject.Find("*Managers");
	}
}
