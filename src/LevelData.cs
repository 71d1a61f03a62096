/*
 * Serializable record of one level's name, completion flag, score and completion time.
 */
using System;

[System.Serializable]
public class LevelData
{
    public string levelName;
    public bool isCompleted;

    public int score;

    public float completionTime;
}
