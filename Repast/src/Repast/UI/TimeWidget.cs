/*
 * Each frame, it draws the remaining scenario time as text and as an arc, and makes the arc flash
 * in the last tenth of the time. When time runs out, it hides the investigation and credibility
 * screens once and shows a popup whose confirmation opens the collected data screen.
 */
using Repast.Controllers;
using System;
using TMPro;
using ThisOtherThing.UI.Shapes;
using UnityEngine;

namespace Repast.UI
{
    public class TimeWidget : MonoBehaviour
    {
        [SerializeField] private Arc timeArc;
        [SerializeField] private TextMeshProUGUI timeText;
        [SerializeField] private Color colorFlash;

        private Color colorDefault;

        private void Start()
        {
            colorDefault = timeArc.ShapeProperties.FillColor;
        }

        private void Update()
        {
            // Negative time is clamped to zero for display only. The arc length and the timeout
            // check use the raw value.
            TimeSpan t = TimeSpan.FromSeconds(Mathf.Clamp(ScenarioController.Instance.TimeRemaining, 0, float.MaxValue));

            // The hours are folded into minutes, so 3725 seconds shows as 62:05. The mspace tag
            // gives each character a fixed width, so the digits do not shift.
            timeText.text = "<mspace=10>" + ((t.Hours * 60 + t.Minutes).ToString("D2")) + ":" + t.Seconds.ToString("D2") + "</mspace>";
            timeArc.ArcProperties.Length = ScenarioController.Instance.TimeRemaining / ScenarioController.Instance.ScenarioMaxTime;

            // Flashes once less than 10 percent of the time is left. For example, with 1800
            // seconds in total that is the last 180.
            if(timeArc.ArcProperties.Length < 0.1)
            {
                Flash();
            }

            timeArc.ForceMeshUpdate();

            if(ScenarioController.Instance.TimeRemaining <= 0)
            {
                // The timeout flag makes the popup appear only on the first expired frame. It is
                // reset only when the time becomes positive again.
                if(timeout == false)
                {
                    ScreenController.Instance.HideScreen<SourceInvestigationScreen>(true);
                    ScreenController.Instance.HideScreen<SourceCredibilityScreen>(true);

                    Popup.Show("", LocalizationSystem.Localization.Instance.GetLocalizedString("EndGameTime"), delegate
                    {
                        ScreenController.Instance.GetScreen<CollectedDataScreen>().Open(true, false);
                    });
                }

                timeout = true;
            }
            else
            {
                timeout = false;
            }
        }

        private void Flash()
        {
            // Moves the fill color between the default and the flash color along a sine of the
            // time, so one full cycle takes about 1.26 seconds.
            timeArc.ShapeProperties.FillColor = Color.Lerp(colorDefault, colorFlash, (Mathf.Sin(Time.time * 5) + 1) / 2);
        }

        private bool timeout = false;
    }
}
