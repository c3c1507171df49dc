using UnityEngine;
using UnityEngine.UI;

public class BtnFade : MonoBehaviour
{
	/// <summary>
	/// Dims the button while it can't fire, and shows it again after.
	/// </summary>
	public void Fade (bool fade)
	{
		if (fade)
		{
			GetComponent<Image> ().color = new Color (1, 1, 1, 0.1f);
		}
		else
		{
			GetComponent<Image> ().color = new Color (1, 1, 1, 1);
		}
	}
}
