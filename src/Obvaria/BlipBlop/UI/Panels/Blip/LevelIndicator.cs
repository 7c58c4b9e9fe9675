using ScottGarland;
using SollaVik;
using Obvaria.BlipBlop.Data;
using Obvaria.BlipBlop.Data.ScriptableObjects;
using Obvaria.BlipBlop.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Obvaria.BlipBlop.UI.Panels.Blip
{
    /// <summary>
    /// Shows the progress to the next level: the total blops of the next level requirement, as a
    /// fill and as text, e.g. "40 / 100". It is full at the max level.
    /// </summary>
    public class LevelIndicator : MonoBehaviour
    {
        [SerializeField] private Image _fill;
        [SerializeField] private TextMeshProUGUI _txtProgress;
        [SerializeField] private LevelSettings _levelSettings;

        private void Awake()
        {
            Messenger.AddListener<NNumTotalBlopsChanged>(OnNumTotalBlopsChanged);
            Messenger.AddListener<NLevelChanged>(OnLevelChanged);
        }

        public void UpdateData()
        {
            LevelSettings.LevelGameData nextLevelData = _levelSettings.GetNextLevelData();
            if (nextLevelData == null)
            {
                _fill.fillAmount = 1f;
                _txtProgress.text = string.Empty;
                return;
            }

            BigInteger total = SaveManager.saveData.numTotalBlops;
            BigInteger requirement = nextLevelData.levelRequirement;
            // Counted in thousandths so the big numbers keep integer maths.
            _fill.fillAmount = total >= requirement ? 1f : int.Parse((total * 1000 / requirement).ToString()) / 1000f;
            _txtProgress.text = total.ToDisplayString() + " / " + requirement.ToDisplayString();
        }

        private void OnNumTotalBlopsChanged(NNumTotalBlopsChanged msg)
        {
            UpdateData();
        }

        private void OnLevelChanged(NLevelChanged msg)
        {
            UpdateData();
        }
    }
}
