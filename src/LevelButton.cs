/*
 * Shows a level's name and score on a UI button and, when clicked, asks MultiplayerHandler to play
 * that level.
 */
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public class LevelButton : MonoBehaviour {
	public Text Text;
    public Text ScoreText;
    public int levelId;

	void Start () {
        // Needs a Button component on the same GameObject; without one GetComponent returns null
        // and this line throws.
        gameObject.GetComponent<Button>().onClick.AddListener(LevelButtonPressed);
    }

    public void SetText(string text, string score)
	{
		Text.text = text;
        ScoreText.text = "Score: " + score;
	}

    public void LevelButtonPressed()
    {
        MultiplayerHandler.Instance.PlayLevel(levelId);
    }

    void Update()
    {
    }
}
