/*
 * Turns the ScenarioController's score and progress into a rank and a depth-versus-width verdict,
 * both shown as localized strings. The maximum score used for the rank comes from GetMaxScore.
 */
using UnityEngine;
using LocalizationSystem;
using System.Linq;
using Repast.Controllers;

namespace Repast.Utilities
{
    public static class ScoreEvaluation
    {
        private const int numRanks = 4;
        public const int scoreMultiplier = 10;

        public static string GetRankText()
        {
            var rankNumber = GetRank();
            // A rank of 3, for example, looks up the key "Rank3".
            string rankKey = "Rank" + rankNumber;
            return Localization.Instance.GetLocalizedString(rankKey);
        }

        public static float GetDWScore() // 0 = width, 1 = depth
        {
            var depthScore = ScenarioController.Instance.DepthScore;
            var widthScore = ScenarioController.Instance.WidthScore;

            // Equal depth and width scores give 0.5. For example, depth 0.6 and width 0.2 give 0.5
            // + 0.3 - 0.1 = 0.7, which reads as balanced.
            return (0.5f + (depthScore / 2.0f) - (widthScore / 2.0f));
        }

        public static string GetDWScoreString()
        {
            string dwScoreString;
            var dwScore = GetDWScore();

            // The bounds are inclusive, so exactly 0.25 counts as width and exactly 0.75 as
            // balanced.
            if (dwScore <= 0.25)
            {
                dwScoreString = Localization.Instance.GetLocalizedString("YouEvaluationWidth");
            }
            else if (dwScore <= 0.75)
            {
                dwScoreString = Localization.Instance.GetLocalizedString("YouEvaluationBalance");
            }
            else
            {
                dwScoreString = Localization.Instance.GetLocalizedString("YouEvaluationDepth");
            }

            return dwScoreString;
        }

        /// <summary>
        /// Weights the share of information processed at 30% and the share of the maximum score at
        /// 70%, then scales by numRanks. For example, 8 of 10 items processed and a score of 60 out
        /// of 80 give 0.8·0.3 + 0.75·0.7 = 0.765, times 4 = 3.06, which gives rank 3.
        /// </summary>
        public static int GetRank()
        {
            // A negative score is clamped to zero, so it cannot push the rank below 0.
            int finalScore = (ScenarioController.Instance.Score < 0 ? 0 : ScenarioController.Instance.Score);
            int totalProcessableInfo = ScenarioController.Instance.SelectedScenario.GetTotalNumberOfInformationInScenario();
            int totalInfoProcessed = ScenarioController.Instance.scenarioProgress.GetNumberOfProcessedInformation();
            int maxPossibleScore = GetMaxScore();

            // With no information in the scenario, or no sources rated and nothing processed, the
            // share counts as zero.
            float utilizationPercent = totalProcessableInfo == 0 ? 0f : (float)totalInfoProcessed / totalProcessableInfo;
            float scorePercent = maxPossibleScore == 0 ? 0f : (float)finalScore / maxPossibleScore;

            float utilizationWeight = 0.3f; // 30% factored grade
            float knowledgeWeight = 0.7f; // 70% factored grade

            // Mathf.RoundToInt rounds an exact .5 to the even number, so 2.5 gives rank 2.
            return Mathf.RoundToInt(((utilizationPercent * utilizationWeight) + (scorePercent * knowledgeWeight)) * numRanks);
        }

        /// <summary>
        /// Each rated source and each processed item is worth 2 points, times scoreMultiplier. For
        /// example, 3 sources and 5 processed items give (6 + 10) × 10 = 160.
        /// </summary>
        public static int GetMaxScore()
        {
            int totalSources = ScenarioController.Instance.scenarioProgress.EstimatedCredibility.Keys.Count();
            int totalProcessedInformation = ScenarioController.Instance.scenarioProgress.GetNumberOfProcessedInformation();
            return ((totalSources * 2) + (totalProcessedInformation * 2)) * scoreMultiplier;
        }
    }
}
