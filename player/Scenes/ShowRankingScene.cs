// The "ShowRanking" scene: ShowRanking with its waiting message, the ranking panel (own rank, the row
// list) and the two inactive row templates, and the inspector-wired Back button.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class ShowRankingScene
    {
        public static void Build()
        {
            var canvas = Ui.Make<Canvas>("Canvas").gameObject;
            var ranking = Ui.Make<ShowRanking>("ShowRanking");
            ranking.Message = Ui.Image("Message", canvas).gameObject;
            // ShowRanking finds the message's label by the child name "Text".
            Ui.Text("Text", ranking.Message);
            var info = Ui.Make("RankingInfo", canvas);
            info.SetActive(false);
            ranking.RankingInfo = info;
            ranking.MyRank = Ui.Text("MyRank", info);
            ranking.MyScore = Ui.Text("MyScore", info);
            ranking.MyGoal = Ui.Text("MyGoal", info);
            Ui.Set(ranking, "Content", Ui.Make("Content", info).transform);
            ranking.Record = new[] { Row("TopRecord", info), Row("Record", info) };
            Ui.Button("BackButton", canvas, "BACK", ranking.Back);
        }

        // An inactive row template with the texts Rank, PName, Region, Score and Goal.
        private static GameObject Row(string name, GameObject parent)
        {
            var row = Ui.Image(name, parent).gameObject;
            foreach (var field in new[] { "Rank", "PName", "Region", "Score", "Goal" })
            {
                Ui.Text(field, row);
            }
            row.SetActive(false);
            return row;
        }
    }
}
