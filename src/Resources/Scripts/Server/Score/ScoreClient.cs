/*
 * Fetches one page of the leaderboard for this device and turns the JSON reply into Player objects
 * for a presenter callback. getScore starts the callScore coroutine and passes it a lambda.
 * callScore does the GET and passes the body text to that lambda only on a 200 response with no
 * network error. The lambda parses the text with JsonUtility into the nested ScoreData, Profile
 * and Property classes, whose field names must match the JSON keys. On failure an error is logged
 * and the presenter is never called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Resources.Scripts.GameObjects.Rating;
using Assets.Resources.Scripts.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Networking;
using LogType = Assets.Resources.Scripts.Utils.LogType;

namespace Resources.Scripts.Server.Score
{
    public class ScoreClient : MonoBehaviour
    {
        public static readonly string SCORE_URL = ServerSettings.SERVER_URL + "/api/v1/score/";

        /// <summary>
        /// The callback receives the players, the current page, the total page count and this
        /// player's position, in that order.
        /// </summary>
        public void getScore(int count, int page, Action<List<Player>, int, int, int> presenterLambda)
        {
            StartCoroutine(callScore(count, page, SystemInfo.deviceUniqueIdentifier, (string jsonReceived) =>
            {
                SimpleLogger.Log(LogType.SCORE, "Start analyzing ScoreData");
                List<Player> playersList = new List<Player>();
                // JsonUtility fills public fields by name, so keys missing from the reply leave
                // those fields at their defaults.
                ScoreData scoreData = JsonUtility.FromJson<ScoreData>(jsonReceived);

                foreach (Profile profileFromServer in scoreData.profiles)
                {
                    List<PlayerStat> propertyList = new List<PlayerStat>();
                    // A profile without properties gets an empty stat list.
                    if (profileFromServer.properties != null)
                    {
                        foreach (Property property in profileFromServer.properties)
                        {
                            propertyList.Add(new PlayerStat(property.key, property.value));
                        }
                    }

                    // imageId is passed as its decimal string; the property type field and user_id
                    // are not used here.
                    Player player = new Player(profileFromServer.position, profileFromServer.name, profileFromServer.score,
                        profileFromServer.imageId.ToString(), propertyList);
                    playersList.Add(player);
                }

                presenterLambda.Invoke(playersList, scoreData.page, scoreData.totalPage, scoreData.playerPosition);
            }));
        }

        private IEnumerator callScore(int count, int page, string uuid, Action<string> lambdaProcessJson)
        {
            // Example: count 20 and page 2 give SCORE_URL + uuid + "?count=20&page=2".
            string fullUrl = SCORE_URL + uuid + "?count=" + count + "&page=" + page;
            using UnityWebRequest www = UnityWebRequest.Get(fullUrl);
            yield return www.Send();

            if (www.isNetworkError || www.responseCode != ServerSettings.HTTP_OK)
            {
                string error = string.Empty;
                if (www.error != null)
                {
                    error = www.error;
                }

                SimpleLogger.Error(String.Format("Error. Score response: status = {0}, message = {1}, www.error = {2}",
                    www.responseCode, www.downloadHandler.text, error));
            }
            else
            {
                SimpleLogger.Log(LogType.SCORE,
                    String.Format("Success. Score response: status = {0}, message = {1}", www.responseCode,
                        www.downloadHandler.text));
                lambdaProcessJson(www.downloadHandler.text);
            }
        }


        [Serializable]
        public class ScoreData
        {
            public int totalPlayers;
            public int totalPage;
            public int page;
            public int playerPosition;
            public List<Profile> profiles;

            [UsedImplicitly]
            public ScoreData()
            {
            }
        }

        [Serializable]
        public class Profile
        {
            public long user_id;
            public int position;
            public int score;
            public string name;
            public int imageId;
            public List<Property> properties;

            [UsedImplicitly]
            public Profile()
            {
            }
        }

        [Serializable]
        public class Property
        {
            public string key;
            public string value;
            public string type;

            [UsedImplicitly]
            public Property()
            {
            }
        }
    }
}
