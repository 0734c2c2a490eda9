/*
 * Fills a row's name, score and position texts, and shows AddScoreObj only when scoreAdded is
 * true.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChempionCell : MonoBehaviour
{
	public Image Avatar;
	public Text Name;
	public Text ScoreText;
	public Text PositionText;

	public Text AddScoreText;
	public GameObject AddScoreObj;
	public void Init(string name, string score, string position, bool scoreAdded = false)
	{
		Name.text = name;
		ScoreText.text = score;
		PositionText.text = position;
		AddScoreObj.SetActive(scoreAdded);
	}
}
