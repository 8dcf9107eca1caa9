/*
 * Loads and saves the whole game state. load picks the binary save file, its backup or the bundled
 * XML starting data, rebuilds Scenario objects from it, and pushes score, ink, timer, money,
 * scenarios and any unfinished quest into GameControl before running GameLogicUpdater. save turns
 * the live scenarios back into GameDataFrom213 objects, serializes them into memory and only then
 * writes the save file; if that fails it reloads from disk. The last played version stored in
 * PlayerPrefs decides whether a file is read as the nested GameData layout and converted, or is
 * read directly. The PlayerPrefs string readers share a "false" default, which
 * getLastPlayedVersion treats as a missing key.
 */
using Assets.Resources.Scripts.GameObjects;
using Assets.Resources.Scripts.GameObjects.DeserializeClasses;
using Assets.Resources.Scripts.GameObjects.DeserializeClasses.till213;
using Assets.Resources.Scripts.GameObjects.InterfaceShortScripts;
using Assets.Resources.Scripts.GameObjects.Shop;
using Assets.Resources.Scripts.MiniQuest;
using Assets.Resources.Scripts.Sources;
using Assets.Resources.Scripts.Utils;
using Resources.Scripts.Updates.UpdateGame;
using Resources.Scripts.UpdateContent.UpdateScripts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using Assets.Resources.Scripts.Controls;

namespace Assets.Resources.Scripts.SaveLoad
{
    public class SaveLoader
    {
        /// <summary>
        /// Joined to Application.persistentDataPath with the platform separator in both load and
        /// save. save writes only this file, and load copies it over the backup after each read
        /// that succeeds.
        /// </summary>
        public static string FILE_NAME = "QM_GAME_DATA.dat";

        /// <summary>
        /// Written only by load, which copies the main file here. It is read when the main file is
        /// absent or fails to deserialize.
        /// </summary>
        public static string BACKUP_FILE_NAME = "QM_GAME_DATA_BACKUP.dat";

        /// <summary>
        /// Set by getNewContent during load and starts at -1. The first-start branch of load does
        /// not call getNewContent.
        /// </summary>
        public static int lastPlayedVersion = -1;

        /// <summary>
        /// Object structure to store game data saved to the game file
        /// </summary>
        [Serializable]
        [XmlRoot("game")]
        public class GameData
        {
            /// <summary>
            /// XmlSerializer needs this parameterless constructor; BinaryFormatter does not run
            /// constructors. loadFromMemoryTill213 reads this layout, and ConverterBetweenVersions
            /// then turns it into GameDataFrom213.
            /// </summary>
            public GameData() { }
            public GameData(string quit_time, int timer, int inc, int money) {
                this.quit_time = quit_time;
                this.timer = timer;
                this.inc = inc;
                this.money = money;
            }

            [XmlElement("quit_time")]
            public string quit_time { get; set; }

            [XmlElement("timer")]
            public int timer { get; set; }

            [XmlElement("inc")]
            public int inc { get; set; }

            [XmlElement("money")]
            public int money { get; set; }


            /// <summary>
            /// The constructor does not set this, so it is filled only by deserialization.
            /// </summary>
            [XmlElement("quest_progress")]
            public QuestProgress quest_progress { get; set; }

            /// <summary>
            /// Serialized as a &lt;scenarios&gt; element with one &lt;scenario&gt; child per entry.
            /// </summary>
            [XmlArray("scenarios")]
            [XmlArrayItem("scenario", typeof(ScenarioObj))]
            public ScenarioObj[] scenarios { get; set; }
        }

        [Serializable]
        public class ScenarioObj {
            public ScenarioObj() { }

            public ScenarioObj(string name, string image, int score, string description, string author, bool coming_soon, string music)
            {
                this.name = name;
                this.image = image;
                this.score = score;
                this.description = description;
                this.author = author;
                this.coming_soon = coming_soon;
                this.music = music;
            }

            /// <summary>
            /// Written as an attribute of the &lt;scenario&gt; element instead of as a child
            /// element.
            /// </summary>
            [XmlAttribute]
            public string name { get; set;}

            [XmlElement("image")]
            public string image { get; set; }

            [XmlElement("score")]
            public int score { get; set; }

            [XmlElement("description")]
            public string description { get; set; }

            [XmlElement("author")]
            public string author { get; set; }

            [XmlElement("coming_soon")]
            public bool coming_soon { get; set; }

            [XmlElement("music")]
            public string music { get; set; }

            [XmlArray("quests")]
            [XmlArrayItem("quest", typeof(QuestObj))]
            public QuestObj[] quests { get; set; }
        }

        [Serializable]
        public class QuestObj
        {
            public QuestObj() { }

            /// <summary>
            /// Flags such as is_passed are kept as strings of the form "True"/"False", which
            /// Convert.ToBoolean in load parses back.
            /// </summary>
            public QuestObj(int id, string name, int attempts, int difficulty, string is_passed, ChangedItemObj[] items, string is_sharing_items, string description, string item_text)
            {
                this.id = id;
                this.name = name;
                this.attempts = attempts;
                this.difficulty = difficulty;
                this.is_passed = is_passed;
                this.items = items;
                this.is_sharing_items = is_sharing_items;
                this.description = description;
                this.item_text = item_text;
            }

            [XmlAttribute]
            public string name { get; set; }

            [XmlAttribute]
            public int id { get; set; }

            [XmlElement("attempts")]
            public int attempts { get; set; }

            [XmlElement("difficulty")]
            public int difficulty { get; set; }

            [XmlElement("is_passed")]
            public string is_passed { get; set; }

            [XmlElement("is_sharing_items")]
            public string is_sharing_items { get; set; }

            [XmlElement("description")]
            public string description { get; set; }

            [XmlElement("item_text")]
            public string item_text { get; set; }

            [XmlArray("items")]
            [XmlArrayItem("item", typeof(ChangedItemObj))]
            public ChangedItemObj[] items { get; set; }
        }

        [Serializable]
        public class QuestForkPoint
        {
            /// <summary>
            /// Holds a snapshot of passed steps and items. On saving it comes from
            /// MQR.getLastForkPoint, and on loading it is handed back to GameControl.loadLastQuest.
            /// </summary>
            public QuestForkPoint() { }

            public QuestForkPoint(string passedSteps, ChangedItemObj[] items)
            {
                this.passedSteps = passedSteps;
                this.items = items;
            }

            [XmlElement("passed_steps")]
            public string passedSteps { get; set; }

            /// <summary>
            /// With no XmlArray attribute, the array element takes the property name and each entry
            /// is wrapped in an &lt;items&gt; element.
            /// </summary>
            [XmlArrayItem("items", typeof(ChangedItemObj))]
            public ChangedItemObj[] items { get; set; }
        }

        [Serializable]
        public class QuestProgress
        {
            public QuestProgress() { }

            /// <summary>
            /// getQuestProgress builds this from the running quest. load passes its fields to
            /// GameControl.loadLastQuest, and when it is null load shows scenario 0 instead.
            /// </summary>
            public QuestProgress(string questName, string questNumber, string passedSteps, ChangedItemObj[] items, QuestForkPoint lastForkPoint, string text_history)
            {
                this.questName = questName;
                this.questNumber = questNumber;
                this.passedSteps = passedSteps;
                this.items = items;
                this.lastForkPoint = lastForkPoint;
                this.textHistory = text_history;
            }

            [XmlAttribute]
            public string questName { get; set; }

            [XmlAttribute]
            public string questNumber { get; set; }

            [XmlAttribute]
            public string textHistory { get; set; }

            [XmlElement("steps_history")]
            public string passedSteps { get; set; }

            [XmlElement("last_fork_point")]
            public QuestForkPoint lastForkPoint { get; set; }

            [XmlArrayItem("items", typeof (ChangedItemObj))]
            public ChangedItemObj[] items { get; set; }

        }

        public static void savePlayerPref(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        /// <summary>
        /// Bools are stored as the strings "True" or "False", not as ints, so getPlayerPrefBool can
        /// parse them back.
        /// </summary>
        public static void savePlayerPref(string key, bool flag)
        {
            PlayerPrefs.SetString(key, flag.ToString());
        }

        /// <summary>
        /// Enum keys are stored under their ToString() name. A string overload given
        /// PrefsEnum.X.ToString() therefore addresses the same entry, and setDefaultPrefs and
        /// loadChangingItems rely on this.
        /// </summary>
        public static void savePlayerPref(PrefsEnum key, string value)
        {
            PlayerPrefs.SetString(key.ToString(), value);
        }

        public static void savePlayerPref(PrefsEnum key, bool flag)
        {
            PlayerPrefs.SetString(key.ToString(), flag.ToString());
        }

        public static void savePlayerPref(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public static void savePlayerPref(string key, float value)
        {
            PlayerPrefs.SetFloat(key, value);
        }

        public static string getPlayerPrefString(string key)
        {
            // Returns "false" for a missing key. getLastPlayedVersion relies on that sentinel, so
            // a stored "false" cannot be told apart from no value.
            return PlayerPrefs.GetString(key, "false");
        }

        public static string getPlayerPrefString(PrefsEnum key)
        {
            return PlayerPrefs.GetString(key.ToString(), "false");
        }


        public static int getPlayerPrefInt(string key)
        {
            // A missing key reads as 0.
            return PlayerPrefs.GetInt(key, 0);
        }


        public static float getPlayerPrefFloat(PrefsEnum key)
        {
            // A missing key reads as -1.
            return PlayerPrefs.GetFloat(key.ToString(), -1);
        }


        public static bool getPlayerPrefBool(string key)
        {
            // Convert.ToBoolean accepts "True"/"False" in any case. A missing key yields false,
            // and any other stored text throws FormatException.
            return Convert.ToBoolean(PlayerPrefs.GetString(key, "false"));
        }

        public static bool getPlayerPrefBool(PrefsEnum key)
        {
            return Convert.ToBoolean(PlayerPrefs.GetString(key.ToString(), "false"));
        }

        /// <summary>
        /// resetScenarios=true ignores both files and takes the first-start branch, which also
        /// rewrites the default prefs. The returned list is the same one handed to
        /// GameControl.updateScenarios.
        /// </summary>
        public static List<Scenario> load(bool resetScenarios = false)
        {
            GameDataFrom213 gameData;

            bool firstStart = false;

            // Модифицированное сохранение
            string filePath = Application.persistentDataPath + Path.DirectorySeparatorChar + FILE_NAME;
            string backupFilePath = Application.persistentDataPath + Path.DirectorySeparatorChar + BACKUP_FILE_NAME;
            // Stays empty on a first start, so only the bundled starting scenarios are loaded.
            ScenarioObjFrom213[] newContent = new ScenarioObjFrom213[0];
            // Either file is enough to enter this branch. If only the backup exists, opening the
            // main file throws and the catch falls back to the backup.
            if ((File.Exists(filePath) || File.Exists(backupFilePath)) && !resetScenarios)
            {
                try
                {
                    gameData = adaptiveLoad(filePath);
                    // The copy runs only after the main file has deserialized, so a damaged main
                    // file is not copied over the backup. A failed copy is logged but does not
                    // stop the load.
                    try
                    {
                        // Делаем резервную копию, чтобы не потерять данные при обновлении
                        File.Copy(filePath, backupFilePath, true);
                    }
                    catch (Exception e)
                    {
                        SimpleLogger.CriticalError(e);
                    }
                }
                catch (Exception ex) {
                    // Если не получилось загрузить, пробуем загрузиться с резервной копии (актуально для обновлений)
                    try
                    {
                        // adaptiveLoad applies the same version check here, so the backup is read
                        // in the same layout the main file would have been.
                        gameData = adaptiveLoad(backupFilePath);
                    }
                    catch (Exception backupEx)
                    {
                        // Нет годной резервной копии: начинаем с данных первого запуска, настройки игрока остаются
                        SimpleLogger.CriticalError(backupEx);
                        // Unlike the first-start branch, this does not reset the ink settings or
                        // the timer, and firstStart stays false.
                        gameData = loadFirstStart();
                        gameData.quit_time = DateTime.Now.ToString();
                    }
                    // Shown whenever the main file failed, even when the backup loaded.
                    MessageControl.showMessageBox("Ошибка", "Возникла ошибка при загрузке данных игры. Некоторые изменения могут быть утеряны. Приносим свои изменения. Мы работаем над этим!");
                    SimpleLogger.CriticalError(ex);
                }

                // Проверка того, есть ли новый контент (если есть, то его надо загрузить тоже)
                newContent = getNewContent();
            }
            else
            {
                // Первый запуск
                gameData = loadFirstStart();
                gameData.quit_time = DateTime.Now.ToString();
                // Must be set before setDefaultPrefs, which copies Settings.inkReloadTimeSeconds
                // into the TIME_RELOAD pref. loadChangingItems then reads 7200 and 5 back from the
                // prefs.
                Settings.inkReloadTimeSeconds = 7200;
                Settings.inkBottleNum = 5;
                gameData.timer = 7200;
                // Turns on setDefaultPrefs and the immediate save further down.
                firstStart = true;
            }

            List<Scenario> scenarios = new List<Scenario>();

            // Load scenarios
            int totalScore = 0;
            // Union yields newContent's scenarios first and then the saved ones, dropping any that
            // the default equality comparer treats as duplicates.
            foreach (ScenarioObjFrom213 scenarioObj in newContent.Union(gameData.scenarios).ToArray()) // Union join content startup and loaded data
            {
                Scenario curScenario = new Scenario(scenarioObj.name, scenarioObj.score);
                foreach (QuestObjFrom213 questObj in scenarioObj.quests)
                {
                    curScenario.addQuest(
                        questObj.id, questObj.name, questObj.attempts, 
                        Convert.ToBoolean(questObj.is_passed), questObj.items, 
                        questObj.item_text
                    );
                }
                // getScore is read only after every quest is added and the score recalculated, so
                // the sum uses recalculated values. For example, two scenarios at 30 and 12 give a
                // totalScore of 42.
                curScenario.recalcScenarioScore();
                totalScore += curScenario.getScore();
                scenarios.Add(curScenario);
            }
            GameControl.loadScore(totalScore); // Set this score to game

            // Runs before loadChangingItems so that a first start reads back the defaults just
            // written rather than absent keys.
            if (firstStart)
                setDefaultPrefs();

            // On later starts these Settings values come only from PlayerPrefs and replace
            // whatever Settings held.
            loadChangingItems();

            GameControl.loadInk(gameData.inc);

            // Таймер
            GameControl.loadTimer(gameData.quit_time, gameData.timer);
            // Деньги
            GameControl.addMoney(gameData.money);
            // Квестовые сценарии.
            GameControl.updateScenarios(scenarios);
            // Null when the last save found no running quest, because getQuestProgress returned
            // null.
            if(gameData.quest_progress == null)
            {
                GameControl.showScenario(0);
            }
            else
            {
                QuestProgress questProgress = gameData.quest_progress;
                // The items array is copied into a new list before it is passed on.
                GameControl.loadLastQuest(questProgress.questName, questProgress.passedSteps, new List<ChangedItemObj>(questProgress.items), questProgress.lastForkPoint, questProgress.textHistory);
            }
            // Сохраняем загруженные настройки. Это нужно для сохранения данных в случае если игра была загружена первый раз или загружалась новая версия
            if (firstStart)
                GameControl.saveGameDataWithCondition(true);

            // Runs last, after GameControl holds all the loaded state.
            GameLogicUpdater.runGameLogicUpdate();

            // Возвращаем спиок сценариев
            return scenarios;
        }

        private static ScenarioObjFrom213[] getNewContent()
        {
            // Если нет нового гейм контента, то будет пустой массив newContent
            lastPlayedVersion = getLastPlayedVersion();
            // As a side effect this overwrites the static lastPlayedVersion field. Both versions
            // are integers with the dots removed, so "2.1.4" becomes 214.
            int currentApplicationVersion = getApplicationVersion();
            LinkedList<ScenarioObjFrom213>
                newContent = UpdateContentControl.getListOfNewContent(lastPlayedVersion, currentApplicationVersion);
            return newContent.ToArray();
        }

        private static void loadChangingItems()
        {
            // Passes the enum name to the string overloads, which address the same keys the enum
            // overloads use.
            Settings.adBlocked = getPlayerPrefBool(PrefsEnum.ADD_BLOCK.ToString());
            Settings.inkBottleNum = getPlayerPrefInt(PrefsEnum.BOTTLE_SIZE.ToString());
            Settings.inkReloadTimeSeconds = getPlayerPrefInt(PrefsEnum.TIME_RELOAD.ToString());
        }

        private static void setDefaultPrefs()
        {
            savePlayerPref(PrefsEnum.TEXT_SIZE.ToString(), 45);
            savePlayerPref(PrefsEnum.MUSIC_VOLUME.ToString(), 0.3f);
            savePlayerPref(PrefsEnum.SOUNDS_VOLUME.ToString(), 0.3f);
            savePlayerPref(PrefsEnum.FIRST_START.ToString(), true);
            savePlayerPref(PrefsEnum.ADS_COUNTER.ToString(), 0);
            // BOTTLE_SIZE 5 matches Settings.inkBottleNum as set in load's first-start branch, and
            // TIME_RELOAD copies Settings.inkReloadTimeSeconds.
            savePlayerPref(PrefsEnum.BOTTLE_SIZE.ToString(), 5);
            savePlayerPref(PrefsEnum.TIME_RELOAD.ToString(), Settings.inkReloadTimeSeconds);
            savePlayerPref(PrefsEnum.ADD_BLOCK.ToString(), false);
            savePlayerPref(PrefsEnum.PLAYER_POSITION.ToString(), 0);
            savePlayerPref(PrefsEnum.SHOW_PLAYER_POSITION_CHANGES, true);
            // Stores the dotted version string. getLastPlayedVersion removes the dots before
            // parsing it.
            savePlayerPref(PrefsEnum.LAST_PLAYED_APP_VERSION, Application.version);
            savePlayerPref(ShopControl.NEED_SHOP_LEARNING, true);

            SimpleLogger.Log(Utils.LogType.TRACE_DEBUG, "Prefs set");
        }

        private static GameDataFrom213 adaptiveLoad(string path)
        {
            GameDataFrom213 gameData;
            // The choice depends only on the last played version stored in PlayerPrefs, not on the
            // file's contents.
            if (isNeededToConvertFrom213())
            {
                savePlayerPref("ПОСЛЕДНИЙ КОНФЕДЕРАТ", true);
                // The old-layout object is read first, and the converter fills gameData through
                // its out parameter.
                ConverterBetweenVersions.convertGameDataFrom213toNext(
                    loadFromMemoryTill213(path),
                    out gameData
                );
            }
            else
            {
                gameData = loadFromMemory(path);
            }

            return gameData;
        }

        private static int getApplicationVersion()
        {
            // Removes the dots and parses what is left, so "2.1.4" becomes 214. A version
            // containing other non-digit characters throws FormatException.
            return Int32.Parse(Application.version.Replace(".", string.Empty));
        }

        /// <summary>
        /// Prefers LAST_PLAYED_APP_VERSION and falls back to LAST_PLAYED_VERSION. If both read as
        /// "false", it returns the current application version.
        /// </summary>
        public static int getLastPlayedVersion()
        {
            try
            {
                string lastPlayedVersion = getPlayerPrefString(PrefsEnum.LAST_PLAYED_APP_VERSION);
                if (lastPlayedVersion == "false")
                {
                    lastPlayedVersion = getPlayerPrefString(PrefsEnum.LAST_PLAYED_VERSION);
                    if (lastPlayedVersion == "false")
                        return getApplicationVersion();
                }
                lastPlayedVersion = lastPlayedVersion.Replace(".", string.Empty);
                return Int32.Parse(lastPlayedVersion);
            }
            catch (Exception ex)
            {
                SimpleLogger.CriticalError("Error during getting last played version", ex);
                // Logged and then rethrown. isNeededToConvertFrom213 catches it and answers false,
                // but from getNewContent it propagates out of load.
                throw ex;
            }
        }

        public static bool isNeededToConvertFrom213()
        {
            try
            {
                int lastPlayedVersion = getLastPlayedVersion();

                // For example, a stored "2.1.3" parses to 213 and takes the conversion path, while
                // "2.1.4" gives 214 and the file is read directly.
                if (lastPlayedVersion <= 213)
                    return true;
            }
            catch (Exception ex)
            {
                SimpleLogger.CriticalError("Error during update to >213.", ex);
            }

            return false;
        }

        /// <summary>
        /// Method to neutralize the save data to GameData object from last game save
        /// </summary>
        /// <param name="path"> current load file path </param>
        /// <returns> Return GameData object </returns>
        private static GameDataFrom213 loadFromMemory(string path)
        {
            BinaryFormatter bf = new BinaryFormatter();
            // The finally block closes the stream on success and on failure. Exceptions are logged
            // and rethrown so that load can fall back to the backup or the starting data.
            FileStream file = File.Open(path, FileMode.Open);
            try
            {
                return (GameDataFrom213)bf.Deserialize(file);
            }
            catch (Exception ex)
            {
                Debug.Log("Error during deserialize verstion from 213 file from memory. " + ex.Message);
                throw ex;
            }
            finally
            {
                file.Close();
            }
        }

        /// <summary>
        /// Method to neutralize the save data to GameData object from last game save
        /// </summary>
        /// <param name="path"> current load file path </param>
        /// <returns> Return GameData object </returns>
        private static GameData loadFromMemoryTill213(string path)
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(path, FileMode.Open);
            try
            {
                // Reads the nested GameData layout, which adaptiveLoad converts afterwards.
                return (GameData)bf.Deserialize(file);
            }
            catch (Exception ex)
            {
                Debug.Log("Error during deserialize version till 213 file from memory. " + ex.Message);
                throw ex;
            }
            finally
            {
                file.Close();
            }
        }

        /// <summary>
        /// Method to work with game data starting in first start
        /// </summary>
        /// <returns> Return GameData object </returns>
        private static GameDataFrom213 loadFirstStart()
        {
            // Reads the Game/Scenario TextAsset from Resources and deserializes it as XML using
            // the element names declared on GameDataFrom213. The as cast yields null if the result
            // is another type.
            TextAsset textAsset = UnityEngine.Resources.Load<TextAsset>("Game/Scenario");
            var stringReader = new StringReader(textAsset.text);

            XmlSerializer xs = new XmlSerializer(typeof(GameDataFrom213));
            return xs.Deserialize(stringReader) as GameDataFrom213;
        }

        /// <summary>
        /// Get current quest progress
        /// </summary>
        /// <returns></returns>
        private static QuestProgress getQuestProgress()
        {
            try
            {
                // Needs a scene object named "Scripts" that carries MQR. Without it null is
                // returned, and load later treats that as showing scenario 0.
                var scriptsGameObject = GameObject.Find("Scripts");
                if (scriptsGameObject != null)
                {
                    MQR mqr = scriptsGameObject.GetComponent<MQR>();
                    string curQuestName = SceneControl.getStringParam(GameObjects.Enums.SceneParameterEnum.questName);
                    // questNumber is always saved as "0".
                    return new QuestProgress(curQuestName, "0", mqr.getStringPassedSteps(), mqr.getCurrentItems(), mqr.getLastForkPoint(), mqr.getTextHistory());
                }
            }
            catch(Exception ex)
            {
                SimpleLogger.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// Method to save data to file on disk
        /// </summary>
        /// <param name="curScenarios"> This value with our scenarios </param>
        public static void save(List<Scenario> curScenarios)
        {
            // A null list is only logged, and no file is written.
            if (curScenarios == null)
            {
                Debug.LogError("Attempt to call save with null input scenarios!");
                return;
            }

            // Объект с данными, которые мы будем сохранять, пишется сначала в память: файл перезаписывается, только когда данные собраны
            MemoryStream stream = new MemoryStream();
            try
            {
                // Rounded up, so 12.2 seconds left is saved as 13.
                int timer = (int)Mathf.Ceil(Timer.getSecondsLeft());

                GameDataFrom213 gameData = new GameDataFrom213(
                                                System.DateTime.Now.ToString(), timer,
                                                GameControl.getInk(), GameControl.getMoney(), getQuestProgress());

                // The array is sized to the list, so index i maps each Scenario to its saved
                // counterpart in the same order.
                gameData.scenarios = new ScenarioObjFrom213[curScenarios.Count];

                for (int i = 0; i < curScenarios.Count; i++)
                {
                    Scenario curScenario = curScenarios[i];

                    ScenarioObjFrom213 scenarioObj = new ScenarioObjFrom213(curScenario.getName(), curScenario.getScore());
                    QuestObjFrom213[] qListObj = new QuestObjFrom213[curScenario.getQuestsNum()];

                    for (int k = 0; k < curScenario.getQuestsNum(); k++)
                    {
                        Quest curQuest = curScenario.getQuests()[k];

                        // The passed flag is saved as its bool.ToString() text, which matches the
                        // Convert.ToBoolean parse in load.
                        QuestObjFrom213 qSingleObj = new QuestObjFrom213(curQuest.getId(), curQuest.getName(), curQuest.getAttempts(), curQuest.getIsPassed().ToString(), curQuest.getItems(), curQuest.getItemsText());

                        qListObj[k] = qSingleObj;
                    }

                    scenarioObj.quests = qListObj;

                    gameData.scenarios[i] = scenarioObj;
                }

                // Формат файла
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(stream, gameData);
                // File.WriteAllBytes replaces the whole file in one call. The backup file is not
                // touched here.
                File.WriteAllBytes(Application.persistentDataPath + Path.DirectorySeparatorChar + FILE_NAME, stream.ToArray());
            }
            catch(Exception e)
            {
                SimpleLogger.Error(e.Message);
                // В случае проблемы файл не перезаписан: загружаемся с последнего успешного сохранения, его деньги заменяют текущие.
                GameControl.releaseMoney();
                // load() re-reads the file and resets the scenarios, score, timer and money in
                // GameControl. Its returned list is not used here.
                load();
                MessageControl.showMessageBox("Ошибка", "Произошла ошибка при сохранении данных игры. Игра будет загружена с последнего успешного сохранения, приносим свои извинения. Мы работаем над этим!");
            }
            finally
            {
                // The MemoryStream is closed after both success and failure.
                stream.Close();
            }
        }
    }
}
