/*
 * Maps a retry attempt number to a delay in seconds: 0, 15, 60, 300, 1200, 3600 and 10800 for
 * attempts 0 to 6, and 18000 for any higher attempt; negative attempts throw.
 */
using System;

namespace Assets.Resources.Scripts.Sources
{
    public static class QuestDelayCalculator
    {
        public static int getDelayTime(int attempt)
        {
            if (attempt < 0)
                throw new Exception("Attempt can't be lower than 0!");

            switch (attempt)
            {
                case 0:
                    return 0; // 0 s
                case 1:
                    return 15; // 15 s
                case 2:
                    return 1 * 60; // 1 min
                case 3:
                    return 5 * 60; // 5 min
                case 4:
                    return 20 * 60; // 20 min 
                case 5:
                    return 1 * 60 * 60; // 1 h 
                case 6:
                    return 3 * 60 * 60; // 3 h 
            }

            // Attempt 7 and every later one, such as 50, get 18000 seconds.
            return 5 * 60 * 60; // 5 h
        }
    }
}
