/*
 * Writes the score and timer text.
 */
using System;
using UnityEngine;
using TMPro;

namespace Dalmevan
{
    public class UiManager : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI m_timerText;
        [SerializeField] private TextMeshProUGUI m_scoreText;

        public void SetTime(float seconds)
        {
            TimeSpan timeSpan = TimeSpan.FromSeconds(seconds);
            // Only seconds and hundredths are shown, and minutes are dropped: 75.437 seconds
            // displays as "15:43".
            m_timerText.text = string.Format("{0}:{1}", timeSpan.Seconds.ToString("D2"), (timeSpan.Milliseconds/10).ToString("D2"));
        }

        public void SetScore(int value)
        {
            m_scoreText.text = $"{value}";
        }
    }
}
