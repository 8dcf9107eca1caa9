using Assets.Resources.Scripts.MiniQuest;
using Assets.Resources.Scripts.SaveLoad;
using System;
using System.Xml.Serialization;

namespace Assets.Resources.Scripts.GameObjects.DeserializeClasses.till213 {
    /// <summary>
    /// XML save root "game". The parameterless constructor is kept for XmlSerializer.
    /// </summary>
    [Serializable]
    [XmlRoot("game")]
    public class GameDataFrom213 {
        public GameDataFrom213() {
        }

        /// <summary>
        /// The scenarios array is not set here and stays null until it is assigned separately.
        /// </summary>
        public GameDataFrom213(string quit_time, int timer, int inc, int money, SaveLoader.QuestProgress quest_progress) {
            this.quit_time = quit_time;
            this.timer = timer;
            this.inc = inc;
            this.money = money;
            this.quest_progress = quest_progress;
        }
        /// <summary>
        /// Время паузы игры (квита). Необходимо для начисления очков по истечению времени. Пустая строка, если сразу открыли игру
        /// </summary>
        [XmlElement("quit_time")]
        public string quit_time { get; set; }
        /// <summary>
        /// Игровые секунды, из которых состоит игра. Для расчётов друг с другом, просто секунды "внутри игры" 
        /// </summary>
        [XmlElement("timer")]
        public int timer { get; set; }
        /// <summary>
        /// Текущий коэффициент игры, по которому начисляются очки. Чем в больший сдвиг личность, тем выше коффициент.
        /// </summary>
        [XmlElement("inc")]
        public int inc { get; set; }
        /// <summary>
        /// Текущие очки игрока, растут со временем (500 каждые 30 секунд * коэфф.), а также за прохождения миниквестов
        /// </summary>
        [XmlElement("money")]
        public int money { get; set; }
        /// <summary>
        /// Прогресс квестовой линии, определяет какие квесты открыты или скрыты для просмотра
        /// </summary>
        [XmlElement("quest_progress")]
        public SaveLoader.QuestProgress quest_progress { get; set; }

        /// <summary>
        /// Сценарии, которые содержат в себе квесты
        /// </summary>
        [XmlArray("scenarios"), XmlArrayItem("scenario")]
        public ScenarioObjFrom213[] scenarios { get; set; }

    }

    /**
     * Структура "Квест в сценарии" сохраняемых данных игры. Не является обязательной для описания (считается, что квесты отсутствуют)
     **/
    [Serializable]
    public class QuestObjFrom213 {
        /// <summary>
        /// The parameterless constructor is used by XmlSerializer when it reads the data.
        /// </summary>
        public QuestObjFrom213() {
        }

        public QuestObjFrom213(int id, string name, int attempts, string is_passed, ChangedItemObj[] items, string item_text) {
            this.id = id;
            this.name = name;
            this.attempts = attempts;
            this.is_passed = is_passed;
            this.items = items;
            this.item_text = item_text;
        }



        /// <summary>
        /// Имя квеста, не трогать!!!
        /// </summary>
        [XmlAttribute]
        public string name { get; set; }

        /// <summary>
        /// Id квеста, начинается с 1
        /// </summary>
        [XmlAttribute]
        public int id { get; set; }

        /// <summary>
        /// Совершенные квесты
        /// </summary>
        [XmlElement("attempts")]
        public int attempts { get; set; }

        /// <summary>
        /// Пройденно ли задание в игре (получена ли награда)
        /// Не сюда
        /// </summary>
        [XmlElement("is_passed")]
        public string is_passed { get; set; }

        /// <summary>
        /// Описание полученного, полностью кидает потом на табло после квеста
        /// </summary>
        [XmlElement("item_text")]
        public string item_text { get; set; }

        /// <summary>
        /// Вещи, полученные и определённые на шаге(ах) выбора TC_CHANGE_ITEM
        /// </summary>
        [XmlArray("items"), XmlArrayItem("item")]
        public ChangedItemObj[] items { get; set; }

    }
}
