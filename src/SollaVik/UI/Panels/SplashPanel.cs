using UnityEngine;
using UnityEngine.UI;
using SollaVik.UI.Buttons;
using DG.Tweening;
using Obvaria.BlipBlop.Managers;
using TMPro;

namespace SollaVik.UI.Panels
{
	/// <summary>
	/// Splash panel.
	/// </summary>
	public class SplashPanel : BasePanel
	{
	}
}
