/*
 * Holds fixed data for ten scenarios in six read-only dictionaries, all keyed by the same
 * uppercase Russian scenario titles: music and image identifiers, availability flags, costs,
 * author credits and long descriptions. Each public getter indexes one dictionary. When that
 * lookup throws, the getter logs the error through SimpleLogger and returns a fallback instead of
 * passing the exception on. The dictionaries use the default case-sensitive string comparer, so a
 * title that differs in case or spacing falls through to the fallback. Adding a scenario means
 * adding its title to all six tables; a table that is missed only shows up as a logged error and a
 * default value.
 */
using System;
using System.Collections.Generic;

using Assets.Resources.Scripts.Utils;

namespace Assets.Resources.Scripts.Sources
{
    public static class ScenarioStaticData
    {
        /// <summary>
        /// Maps each scenario title to a music identifier, which getMusic returns unchanged. An
        /// unknown title yields an empty string there, so callers cannot tell a missing entry from
        /// an empty one by the result alone.
        /// </summary>
        private static readonly Dictionary<string, string> SCENARIO_MUSIC = new Dictionary<string, string>
        {
            { "ПОСЛЕДНИЙ КОНФЕДЕРАТ", "wild_west" },
            { "ПЛАНЕТА АНУНАК", "planet_anunak" },
            { "ПИРАТЫ И КОРСАРЫ", "pirates" },
            { "ОСАДА ЗАМКА", "castle_siege" },
            { "УСМЕШКА ДЖОКЕРА", "joker_smile" },
            { "ПРАВО НА ПОБЕГ", "jail_run" },
            { "ПО ТУ СТОРОНУ ЗАКОНА", "zakon" },
            { "НА КРАЮ СВЕТА", "na_krayu_sveta" },
            { "КАПИТАН КЛАРК", "captain_clark" },
            { "ТАЙНОЕ БЕЗМОЛВИЕ", "secret_silence" }
        };

        /// <summary>
        /// Every listed scenario is currently marked true, so isScenarioAvailable returns false
        /// only for a title that is not listed here, or for null. Turning a scenario off means
        /// setting its flag to false; removing the entry would also make it unavailable, but it
        /// would log an error on every check.
        /// </summary>
        private static readonly Dictionary<string, bool> SCENARIO_CURRENT_VERSION_AVAILABILTY = new Dictionary<string, bool>
        {
            { "ПОСЛЕДНИЙ КОНФЕДЕРАТ", true },
            { "ПЛАНЕТА АНУНАК", true },
            { "ПИРАТЫ И КОРСАРЫ", true },
            { "ОСАДА ЗАМКА", true },
            { "УСМЕШКА ДЖОКЕРА", true },
            { "ПРАВО НА ПОБЕГ", true },
            { "ПО ТУ СТОРОНУ ЗАКОНА", true },
            { "НА КРАЮ СВЕТА", true },
            { "КАПИТАН КЛАРК", true },
            { "ТАЙНОЕ БЕЗМОЛВИЕ", true }
        };

        /// <summary>
        /// Cost per scenario: only the first title has a nonzero value (350), and the others are 0.
        /// Because getCostOfScenario also returns 0 for unknown titles, a result of 0 does not by
        /// itself distinguish a free scenario from a missing one.
        /// </summary>
        private static readonly Dictionary<string, int> SCENARIO_COST = new Dictionary<string, int>
        {
            { "ПОСЛЕДНИЙ КОНФЕДЕРАТ", 350 },
            { "ПЛАНЕТА АНУНАК", 0 },
            { "ПИРАТЫ И КОРСАРЫ", 0 },
            { "ОСАДА ЗАМКА", 0 },
            { "УСМЕШКА ДЖОКЕРА", 0 },
            { "ПРАВО НА ПОБЕГ", 0 },
            { "ПО ТУ СТОРОНУ ЗАКОНА", 0 },
            { "НА КРАЮ СВЕТА", 0 },
            { "КАПИТАН КЛАРК", 0 },
            { "ТАЙНОЕ БЕЗМОЛВИЕ", 0 }
        };

        /// <summary>
        /// Author credit string for each scenario. When a title is absent, getAuthor substitutes
        /// its fixed placeholder text rather than an empty string.
        /// </summary>
        private static readonly Dictionary<string, string> SCENARIO_AUTHOR = new Dictionary<string, string>
        {
            { "ПОСЛЕДНИЙ КОНФЕДЕРАТ", "Михаил (Орион)" },
            { "ПЛАНЕТА АНУНАК", "Михаил (Орион)" },
            { "ПИРАТЫ И КОРСАРЫ", "Павел (seawolf)" },
            { "ОСАДА ЗАМКА", "Михаил (Орион)" },
            { "УСМЕШКА ДЖОКЕРА", "Вера (Night_Owl)" },
            { "ПРАВО НА ПОБЕГ", "Дима Петров" },
            { "ПО ТУ СТОРОНУ ЗАКОНА", "Дима Петров" },
            { "НА КРАЮ СВЕТА", "Павел (seawolf)" },
            { "КАПИТАН КЛАРК", "Михаил (Орион)" },
            { "ТАЙНОЕ БЕЗМОЛВИЕ", "Вера (Night_Owl)" }
        };

        /// <summary>
        /// Image identifier per scenario. It is kept in a separate table from SCENARIO_MUSIC, so
        /// changing an entry in one does not change the other, and each must be kept in step by
        /// hand.
        /// </summary>
        private static readonly Dictionary<string, string> SCENARIO_IMAGE = new Dictionary<string, string>
        {
            { "ПОСЛЕДНИЙ КОНФЕДЕРАТ", "wild_west" },
            { "ПЛАНЕТА АНУНАК", "planet_anunak" },
            { "ПИРАТЫ И КОРСАРЫ", "pirates" },
            { "ОСАДА ЗАМКА", "castle_siege" },
            { "УСМЕШКА ДЖОКЕРА", "joker_smile" },
            { "ПРАВО НА ПОБЕГ", "jail_run" },
            { "ПО ТУ СТОРОНУ ЗАКОНА", "zakon" },
            { "НА КРАЮ СВЕТА", "na_krayu_sveta" },
            { "КАПИТАН КЛАРК", "capitan_clark" },
            { "ТАЙНОЕ БЕЗМОЛВИЕ", "secret_silence" }
        };

        /// <summary>
        /// Full scenario descriptions. Each begins with genre, counts of quests, items and endings,
        /// difficulty, length and choice variety, followed by a blank line and the story text. They
        /// embed &lt;b&gt; rich-text tags and \n line breaks and are returned unchanged, so the
        /// display must interpret rich text. The counts are plain text, and nothing here checks
        /// them against the quest data.
        /// </summary>
        private static readonly Dictionary<string, string> SCENARIO_DESCRIPTION = new Dictionary<string, string>
        {
            { "ПОСЛЕДНИЙ КОНФЕДЕРАТ", "Жанр - <b>приключения, вестерн</b>\nКоличество Квестов - 6\nКоличество Предметов - 47\nУспешных Концовок - 17\nПроигрышных Концовок - 51\nСложность - <b>высокая</b>\nПротяженность - <b>очень длинная</b>\nВариативность выбора - <b>средняя</b>\n\n<b>Описание</b>:\nСША 1860-е годы. После подписания генералом Ли капитуляции ваша война закончилась. Вы воевали на стороне конфедератов в отряде кавалеристов капитана Крамера. После войны отряды войск конфедератов сдавали свое оружие и возвращались по домам. Это был горький конец борьбы за независимость южных штатов. Какое-то время вы пытались найти работу в Канзасе, но вскоре пришли к решению поискать лучшей судьбы на Западе - в штатах Нью-Мексики и Аризоны." },

            { "ПЛАНЕТА АНУНАК", "Жанр - <b>фантастика, будущее</b>\nКоличество Квестов - 5\nКоличество Предметов - 19\nУспешных Концовок - 6\nПроигрышных Концовок - 13\nСложность - <b>низкая</b>\nПротяженность - <b>короткая</b>\nВариативность выбора - <b>средняя</b>\n\n<b>Описание</b>:\nВы лейтенант космической пехоты - Ирвин. Ваш корабль находится на орбите планеты Анунак. Недавно на этой планете потерпел крушение пассажирский шатл с дипломатом на борту. Ваша задача найти и спасти эту важную персону." },

            { "ПИРАТЫ И КОРСАРЫ", "Жанр - <b>приключения</b>\nКоличество Квестов - 5\nКоличество Предметов - 17\nУспешных Концовок - 5\nПроигрышных Концовок - 27\nСложность - <b>средняя</b>\nПротяженность - <b>средняя</b>\nВариативность выбора - <b>средняя</b>\n\n<b>Описание</b>:\nЕдинственный сын и последняя надежда родителей. Королевская Академия - ваш шанс выйти в люди. Но для начала мичману предстоит сдать выпускные экзамены на звание офицера." },

            { "ОСАДА ЗАМКА", "Жанр - <b>исторический, средневековье</b>\nКоличество Квестов - 4\nКоличество Предметов - 11\nУспешных Концовок - 10\nПроигрышных Концовок - 9\nСложность - <b>низкая</b>\nПротяженность - <b>средняя</b>\nВариативность выбора - <b>низкая</b>\n\n<b>Описание</b>:\nВы мелкопоместный дворянин и служите у графа сэра Мэрдока. Вам поручено управлять небольшим замком Блэкстоун. Замок находится на северной границе графства.\n\nВокруг простираются обширные дремучие леса, в которых граф Мэрдок со своей дочерью и гостями часто любит поохотиться на оленей и другую живность.\nВ последнее время отношения графа со своим могущественным северным соседом бароном Мак Гордоном заметно ухудшились. Поговаривают, что барон хотел взять в жены дочь сэра Мэрдока, но тот отказал ему. Другие утверждают, что виною всему была сама дочь графа Элизабет, которая была своенравна и остра на слово. Она позволила себе несколько колких и злых шуточек в адрес барона.\nМак Городон затаил на графа Мэрдока обиду.\n\nС тех пор на доселе мирной границе все чаще стали случатся нападения банд головорезов барона. Они вытаптывали посевы, угоняли скот, жгли и грабили крестьянские дворы.\nГраф Мэрдок пытался уладить отношения с бароном, но все его попытки ни к чему не привели.\n\nВ это лето граф Мэрдок как всегда приехал в замок Блэкстоун вместе со своей дочерью и монахом братом Франциском. Однако вскоре сэр Мэрдок получил тревожное письмо и вынужден был срочно уехать, оставив на ваше попечение свою дочь Элизабет и ее служанку Марию.\nБуквально через два дня в замок прискакал ваш егерь Торнвил и сообщил, что со стороны северной границы движется огромное войско барона Мак Гордона.\n\nЭто война! У вас небольшой гарнизон, но есть надежда отсидеться в замке и дождаться помощи от сэра Мэрдока." },

            { "УСМЕШКА ДЖОКЕРА", "Жанр - <b>артхаус, мистика, ужасы</b>\nКоличество Квестов - 4\nКоличество Предметов - 17\nУспешных Концовок - 6\nПроигрышных Концовок - 23\nСложность - <b>средняя</b>\nПротяженность - <b>средняя</b>\nВариативность выбора - <b>очень низкая</b>\n\n<b>Описание</b>:\nМногим людям хотя бы раз в жизни снились кошмары, такое бывало с каждым. С вами же судьба поступила иначе. Один эпизод  не давал покоя, и, к сожалению, он не являлся сном. Люди часто рассказывали о своем детстве с наивным трепетом в груди. Но ваши  воспоминания не были столь безоблачными.\n\nВы научились жить со страшным кошмаром, надеясь, что когда-нибудь все закончится. Вы пытались найти ответы  в прошлом." },

            { "ПРАВО НА ПОБЕГ", "Жанр - <b>приключения, настоящее</b>\nКоличество Квестов - 4\nКоличество Предметов - 14\nУспешных Концовок - 6\nПроигрышных Концовок - 42\nСложность - <b>средняя</b>\nПротяженность - <b>средняя</b>\nВариативность выбора - <b>средняя</b>\n\n<b>Описание</b>:\nТы удачный бизнесмен, который попадает в тюрьму за то, что согласился присмотреть за сумкой в аэропорту. Статья 228 - особо крупная партия наркотиков. Приговор, суд и долгий срок. Во время этапирования в колонию строгого режима ты решаешься на побег...\n\nВпереди ждет много испытаний и проверок на прочность. На что способен человек, когда терять уже нечего? На что пойдешь ты, чтобы докопаться до правды..." },

            { "ПО ТУ СТОРОНУ ЗАКОНА", "Жанр - <b>триллер, ужасы, настоящее</b>\nКоличество Квестов - 4\nКоличество Предметов - 5\nУспешных Концовок - 5\nПроигрышных Концовок - 38\nСложность - <b>высокая</b>\nПротяженность - <b>средняя</b>\nВариативность выбора - <b>средняя</b>\n\n<b>Описание</b>:\nТы просыпаешься в темном подвале... холод, наручники...\nКакого черта? Ты прикован к батарее... паника, страх...\nЧто происходит? Чей-то голос.\nОт услышанного у тебя побежали мурашки...\nТы не можешь этого сделать. Это ломает сознание. Дрожь...\n!!! Психологический триллер !!!\nНе рекомендуется людям с неустойчивой и чувствительной психикой." },

            { "НА КРАЮ СВЕТА", "Жанр - <b>приключения, настоящее</b>\nКоличество Квестов - 5\nКоличество Предметов - 12\nУспешных Концовок - 7\nПроигрышных Концовок - 10\nСложность - <b>низкая</b>\nПротяженность - <b>короткая</b>\nВариативность выбора - <b>высокая</b>\n\n<b>Описание</b>:\nВам предстоит бороться за выживание на неизвестном тропическом острове, куда вы попали из-за авиакатастрофы. Соберите снаряжение, соорудите лагерь, встретьте других выживших и разберитесь — что же там творится?" },

            { "КАПИТАН КЛАРК", "Жанр - <b>приключения, постапокалипсис</b>\nКоличество Квестов - 5\nКоличество Предметов - 38\nУспешных Концовок - 9\nПроигрышных Концовок - 36\nСложность - <b>высокая</b>\nПротяженность - <b>очень длинная</b>\nВариативность выбора - <b>высокая</b>\n\n<b>Описание</b>:\n<b>(ВНИММАНИЕ: квест находится в стадии разработки, возможны ошибки! Будем благодарны за помощь в их поиске)</b>\nВам предстоит играть за капитана подводного батискафа - Кларка, который пытается выжить и разбогатеть в жестоком и опасном мире после ядерного апокалипсиса. Все приключения разворачиваются в подводном мире. Что выбрать? - оставаться свободным искателем Удачи или стать наемником в погоне за барышами. Решать Вам!" },

            { "ТАЙНОЕ БЕЗМОЛВИЕ", "Жанр - <b>темное средневековье</b>\nКоличество Квестов - 5\nКоличество Предметов - 17\nУспешных Концовок - 9\nПроигрышных Концовок - 33\nСложность - <b>низкая</b>\nПротяженность - <b>длинная</b>\nВариативность выбора - <b>низкая</b>\n\n<b>Описание</b>:\nТемные люди, братия, убийцы… У них было сотни имен и не было лиц. Их боялись. Они были угодны и королям и церкви. Творя свои черные дела этот сброд, тем не менее, имел собственный кодекс чести. И если за вашу, загубленную душу уплачено королевскими золотниками, то клятва, данная даже покойнику – будет исполнена." }
        };

        /// <summary>
        /// Indexes SCENARIO_MUSIC. An unknown title throws KeyNotFoundException and a null title
        /// throws ArgumentNullException; both are caught here, logged without the scenario name and
        /// turned into an empty string.
        /// </summary>
        public static string getMusic(string scenario)
        {
            try
            {
                return SCENARIO_MUSIC[scenario];
            }
            catch (Exception e)
            {
                SimpleLogger.Error(e);
            }
            return string.Empty;
        }

        /// <summary>
        /// Uses the same lookup pattern for author credits, but the log line names the scenario,
        /// and the fallback is a visible placeholder text rather than an empty string.
        /// </summary>
        public static string getAuthor(string scenario)
        {
            try
            {
                return SCENARIO_AUTHOR[scenario];
            }
            catch (Exception e)
            {
                SimpleLogger.Error("Error getting author for: " + scenario, e);
            }
            return "(Не определен)";
        }

        /// <summary>
        /// Falls back to false, so a title missing from the availability table, or a null title, is
        /// treated as unavailable rather than open.
        /// </summary>
        public static bool isScenarioAvailable(string scenario)
        {
            try
            {
                return SCENARIO_CURRENT_VERSION_AVAILABILTY[scenario];
            }
            catch (Exception e)
            {
                SimpleLogger.Error("Error getting available flag for: " + scenario, e);
            }
            return false;
        }

        /// <summary>
        /// Returns the listed cost, or 0 when the lookup fails. For example, the first title gives
        /// 350, while an unknown title gives 0 after an error naming it is logged.
        /// </summary>
        public static int getCostOfScenario(string scenario)
        {
            try
            {
                return SCENARIO_COST[scenario];
            }
            catch (Exception e)
            {
                SimpleLogger.Error("Error getting cost for: " + scenario, e);
            }
            return 0;
        }

        /// <summary>
        /// Returns the full description text, or an empty string after logging when the title is
        /// not in the table.
        /// </summary>
        public static string getScenarioDescription(string scenario)
        {
            try
            {
                return SCENARIO_DESCRIPTION[scenario];
            }
            catch (Exception e)
            {
                SimpleLogger.Error("Error getting description for: " + scenario, e);
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the image identifier, or an empty string after logging. Apart from the log
        /// entry, the empty result is the only sign of a missing entry.
        /// </summary>
        public static string getScenarioImage(string scenario)
        {
            try
            {
                return SCENARIO_IMAGE[scenario];
            }
            catch (Exception e)
            {
                SimpleLogger.Error("Error getting image for: " + scenario, e);
            }
            return string.Empty;
        }
    }
}
