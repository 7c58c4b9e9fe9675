/*
 * Shows the frenzy, prestige and level-up bonus lines of a blip panel, built from localised
 * templates with numbers put in. Once the blip button reports the game started, a level change
 * runs SetData. It rewrites the frenzy and prestige lines, takes the level-up percent from the
 * level settings and has the prestige info panel recompute its bonus. From level rank 2 it
 * restarts a one-second countdown coroutine that rewrites the level-up line each tick and hides it
 * at zero. UpdateText must run before the countdown, because it loads the level-up template that
 * the countdown fills in.
 */
using System.Collections;
using UnityEngine;
using Sirenix.OdinInspector;
using TMPro;
using DG.Tweening;
using SollaVik.Localisation;
using Obvaria.BlipBlop.Data;
using Obvaria.BlipBlop.Data.ScriptableObjects;
using Obvaria.BlipBlop.Managers;
using Obvaria.BlipBlop.UI.Buttons;
using Obvaria.BlipBlop.UI.Panels;
using System.Collections.Generic;
using SollaVik;

public class BonusTextController : MonoBehaviour
{
    [SerializeField] public TextMeshProUGUI prestigeBonusText;
    [SerializeField] public TextMeshProUGUI levelUpBonusText;
    [SerializeField] public TextMeshProUGUI frenzyBonusText;
    [SerializeField] GameObject _levelUpBonusParent;
    [SerializeField] GameObject _prestigeBonusParent;
    [SerializeField] GameObject _frenzyBonusParent;
    [SerializeField] LevelPrestigeInfoPanel _levelPrestigeInfoPanel;
    [SerializeField] LevelSettings _levelSettings;
    [SerializeField] BlipButton _blipButton;


    /// <summary>
    /// This is only a starting value; SetData replaces it from the level settings before it starts
    /// the countdown that reads it.
    /// </summary>
    public float bonusPercent = 1.05f;
    LevelSettings.LevelGameData _gameData;
    public int bonusDurationCounter;
    private string _levelBonus;

    public bool bonusTimerActive = false;
    private Coroutine bonusTimerCoroutine;

    //----------------------------------------------------------
    #region Text Localisation

    static List<string> _localisationBase = new List<string>
	{
		"panels", "blip"
	};

    /// <summary>
    /// Each key list copies the base path and appends a section and a field. Static initialisers
    /// run in textual order, so _localisationBase must stay declared above these lists.
    /// </summary>
    static List<string> _localisationPrestigeBonusText = new List<string>(_localisationBase) { "PrestigeBonus", "title" };
    static List<string> _localisationPrestigeBonusPercent = new List<string>(_localisationBase) { "PrestigeBonus", "percent" };

    static List<string> _localisationLevelUpBonusText = new List<string>(_localisationBase) { "LevelUpBonus", "title" };
    static List<string> _localisationLevelUpBonusPercent = new List<string>(_localisationBase) { "LevelUpBonus", "percent" };

    static List<string> _localisationFrenzyBonusText = new List<string>(_localisationBase) { "FrenzyBonus", "title" };
    static List<string> _localisationFrenzyBonusPercent = new List<string>(_localisationBase) { "FrenzyBonus", "percent" };
    #endregion
    //----------------------------------------------------------

    const string OPEN_GRP = "Open Tween Values";

    [SerializeField, FoldoutGroup(OPEN_GRP)]
    float _openTextDelay;


    const string CLOSE_GRP = "Close Tween Values";

    [SerializeField, FoldoutGroup(CLOSE_GRP)]
    float _closeTextDelay;
    //----------------------------------------------------------

    void Awake()
    {
        Messenger.AddListener<NLevelChanged>(OnLevelChanged);
    }

    [Button]
    [FoldoutGroup(OPEN_GRP)]
    public void Open()
    {
        // Completing running tweens first makes each text jump to its end value, so the new fade
        // starts from a settled alpha instead of overlapping an earlier fade.
        prestigeBonusText.DOComplete();
        levelUpBonusText.DOComplete();
        frenzyBonusText.DOComplete();

        prestigeBonusText.DOFade( 0, _openTextDelay );
        levelUpBonusText.DOFade( 0, _openTextDelay );
        frenzyBonusText.DOFade( 0, _openTextDelay );
    }

    [Button]
    [FoldoutGroup(CLOSE_GRP)]
    public void Close()
    {
        prestigeBonusText.DOComplete();
        levelUpBonusText.DOComplete();
        frenzyBonusText.DOComplete();

        prestigeBonusText.DOFade( 1, _closeTextDelay );
        levelUpBonusText.DOFade( 1, _closeTextDelay );
        frenzyBonusText.DOFade( 1, _closeTextDelay );
    }


    public void UpdateText()
    {
        _levelBonus = LocalisationManager.GetTextDataFromUI(_localisationLevelUpBonusPercent);
        var prestigeBonus = LocalisationManager.GetTextDataFromUI(_localisationPrestigeBonusPercent);
        var frenzyBonus = LocalisationManager.GetTextDataFromUI(_localisationFrenzyBonusPercent);
        
        if (_blipButton.frenzyLevelCounter > 0)
        {
            _frenzyBonusParent.SetActive(true);
            frenzyBonusText.text = LocalisationManager.FixLocalizationFormatting( LocalisationManager.GetTextDataFromUI(_localisationFrenzyBonusText) );
            // The frenzy percent is the counter times 35, rounded: a counter of 2 gives 2 * 0.35 *
            // 100 = 70, so #BONUS# becomes 70.
            frenzyBonusText.text += "  <color=\"white\">" + frenzyBonus.Replace("#BONUS#", Mathf.RoundToInt(_blipButton.frenzyLevelCounter * 0.35f * 100).ToString()) + "</color>";
            frenzyBonusText.text = frenzyBonusText.text;
        }
        else
        {
            _frenzyBonusParent.SetActive(false);
        }

        // The prestige line appears from prestige rank 1. Its percent is the info panel's current
        // bonus level times 100, so a level of 0.25 shows 25.
        if (SaveManager.saveData.prestigeRank >= 1)
        {
            _prestigeBonusParent.SetActive(true);
            prestigeBonusText.text = LocalisationManager.FixLocalizationFormatting( LocalisationManager.GetTextDataFromUI(_localisationPrestigeBonusText) );
            prestigeBonusText.text += "  <color=\"white\">"   + prestigeBonus.Replace("#BONUS#", Mathf.RoundToInt(_levelPrestigeInfoPanel.currentBonusLevel * 100).ToString()) + "</color>";
        }
        else
        {
            _prestigeBonusParent.SetActive(false);
        }
    }

    public void SetData()
    {
        UpdateText();

        CalculateBonusData();

        _levelPrestigeInfoPanel.CalculateBonusPercentage();

        bonusTimerActive = SaveManager.saveData.levelRank >= 2;

        if(bonusTimerActive)
        {
            //reset the bonus timer
            if(bonusTimerCoroutine != null)
            {
                 // Stopping the previous countdown makes each qualifying level change restart it
                 // from the full duration, instead of running two countdowns at once.
                 StopCoroutine(bonusTimerCoroutine);
            }

            bonusTimerCoroutine = StartCoroutine(BonusTimer());
        }
        else
        {
            // A countdown still running stops, so it does not show the bonus again.
            if(bonusTimerCoroutine != null)
            {
                 StopCoroutine(bonusTimerCoroutine);
                 bonusTimerCoroutine = null;
            }
            _levelUpBonusParent.SetActive(false);
        }
    }

    private void CalculateBonusData()
    {


        bonusPercent = _levelSettings.levelUpBonusPercent;
    }

    IEnumerator BonusTimer()
    {
        // The counter drops before it is shown, so a duration of 3 displays 2, 1 and 0 for one
        // second each, and then the line hides.
        bonusDurationCounter = _levelSettings.startBonusDuration;



        while (bonusDurationCounter > 0 )
        {
            _levelUpBonusParent.SetActive(true);
            levelUpBonusText.text = LocalisationManager.FixLocalizationFormatting( LocalisationManager.GetTextDataFromUI(_localisationLevelUpBonusText) );

            bonusDurationCounter -- ;
            // #LEVELBONUS# gets bonusPercent times 100 without rounding, unlike the frenzy and
            // prestige values.
            levelUpBonusText.text += "  <color=\"white\">" + _levelBonus.Replace("#BONUSDURATION#", bonusDurationCounter.ToString()).Replace("#LEVELBONUS#", (bonusPercent*100).ToString()) + "</color>";
            // Real-time waits keep the countdown at the same pace when Time.timeScale is changed
            // or set to zero.
            yield return new WaitForSecondsRealtime( 1 );
        }

        bonusTimerActive = false;
        _levelUpBonusParent.SetActive(false);
        // Clearing the handle marks that no countdown is running, so SetData has nothing to stop
        // the next time.
        bonusTimerCoroutine = null;
    }

    void OnLevelChanged( NLevelChanged msg )
    {
        // Level changes before the game has started are ignored, so the texts are not built early.
        if( _blipButton.gameStarted)
        {
            SetData();
        }
    }
}
