/*
 * Shows a fill bar and a label for a value out of a maximum, refreshing both every LateUpdate, in
 * edit mode too. Percent is the stored state, and Value converts to and from it through MaxValue.
 * The label is either CustomText or FormatString filled with the rounded value and maximum. It is
 * rebuilt only when either rounded number changes.
 */
using DG.Tweening.Core;
using UnityEngine;
using TMPro;
using UnityEngine.UI;


namespace GameFramework
{
    [ExecuteInEditMode]
    public class SimpleProgressBar : MonoBehaviour
    {
        [Tooltip("Should be set to maximum size of the progress bar")]
        public Image Bar;
        
        public bool UseCustomText = false;
        public string FormatString;
        public string CustomText;
        public TextMeshProUGUI Text;
        [Tooltip("Maximum value of progress bar")]
        public float MaxValue;
        [Range(0,1)]
        public float Percent;

        public float Value
        {
            // For example, MaxValue 200 with Percent 0.25 gives 50, and setting 50 with MaxValue
            // 200 stores 0.25. The setter uses the current MaxValue, so set MaxValue first.
            get { return MaxValue * Percent; }
            set { Percent = value/MaxValue; }
        }
        
        void Start()
        {
            // Both cached numbers are still 0 here, so with the default format the label starts as
            // "0 / 0" until UpdateText sees different rounded values.
            _cachedFormattedString = string.Format(FormatString, _cachedValue, _cachedMax);
        }

        void LateUpdate()
        {
            UpdateBar();
            UpdateText();
        }

        //NOTE : attention !!! GC alloc !!!!!

        int _cachedMax;
        int _cachedValue;
        string _cachedFormattedString;
        void UpdateText()
        {
            string newText;
            if (UseCustomText)
            {
                newText = CustomText;
            }
            else
            {
                // Compares rounded ints, so small float changes reuse the cached string. For
                // example, MaxValue 100 with Percent moving from 0.374 to 0.376 gives 37 then 38
                // and rebuilds once.
                if (_cachedMax != Mathf.RoundToInt(MaxValue) || _cachedValue != Mathf.RoundToInt(Value))
                {
                    _cachedMax = Mathf.RoundToInt(MaxValue);
                    _cachedValue = Mathf.RoundToInt(Value);
                    _cachedFormattedString = string.Format(FormatString, _cachedValue, _cachedMax);
                }
                newText = _cachedFormattedString;
            }
            // Assigns only when the text differs, so an unchanged label is not reset every frame.
            if (Text.text != newText)
            {
                Text.text = newText;
            }
        }
        
        void UpdateBar()
        {
            Bar.fillAmount = Percent;
        }

        void Reset()
        {
            // Unity calls Reset when the component is added or reset in the inspector. These
            // searches include this GameObject itself and take the first match.
            Bar = GetComponentInChildren<Image>();
            Text = GetComponentInChildren<TextMeshProUGUI>();
            FormatString = "{0} / {1}";
            UseCustomText = false;
            CustomText = string.Empty;
            MaxValue = 100;
            Percent = 0;
        }
    }
}
