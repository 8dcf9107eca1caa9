/*
 * Turns an attempt count and a 1–5 difficulty into a score: the difficulty's maximum (100 per
 * level) is scaled by (11 - attempts) / 10, with attempts capped at Settings.MAX_ATTEMPTS.
 */
using System;
using Assets.Resources.Scripts.Sources;

public class ScoreCalculator
{
    public static int getScore(int attempts, int difficulty)
    {
        if (attempts > Settings.MAX_ATTEMPTS) 
        { 
            attempts = Settings.MAX_ATTEMPTS; 
        }
        // For example, 3 attempts at difficulty 2 give 0.8 × 200 = 160, while 10 or more attempts
        // give 10% of the maximum.
        float attemptsPercent = (11 - attempts) / 10.0f;
        return Convert.ToInt32(attemptsPercent * getMaxScore(difficulty));
    }

    public static int getMaxScore(int difficulty)
    {
        switch (difficulty)
        {
            case 1:
                return 100;
            case 2:
                return 200;
            case 3:
                return 300;
            case 4:
                return 400;
            case 5:
                return 500;
            default:
                throw new Exception("Wrong diffuculty value " + difficulty + ", should be 1-5");
        }
    }
}
