/*
 * Unity component holding a shared language-name list and a player-type enum.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class Core : MonoBehaviour
{
	/// <summary>
	/// Static, so all scripts share this one array.
	/// </summary>
	public static string[] _languages = { "English", "German", "Spanish", "French", "Italian", "Portuguese", "Russian" };

	public enum PlayerType
	{
		pc,
		ai,
		none
	}
}
