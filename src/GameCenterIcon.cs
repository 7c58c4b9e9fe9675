/*
 * Holds a button reference and a blops count, but on waking only deactivates its own GameObject,
 * so it starts hidden.
 */
using UnityEngine;
using Obvaria.BlipBlop.Managers;
using DG.Tweening;
using UnityEngine.UI;


using SollaVik.UI.Buttons;

public class GameCenterIcon : MonoBehaviour {

 

  
	public BasicButton gamecenterBtn;
  bool isAuthenticated = false;
    public int blopsToShow = 100;

	// Use this for initialization
	void Awake () {

         gameObject.SetActive(false);
    }
 
  
}
