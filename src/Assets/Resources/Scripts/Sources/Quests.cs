/*
 * Declares string constants for quest titles in one class, so other code can refer to each title
 * by identifier. The values are Russian text, and no two constants share a value.
 */
namespace Assets.Resources.Scripts.Sources
{
    //класс с именами всех квестов
    public class Quests
    {
        /// <summary>
        /// Because these are const, each value is copied into the code that uses it at compile
        /// time, so changing a title means recompiling that code. Any comparison against these
        /// strings must match the text exactly, including case and spaces.
        /// </summary>
        public const string KONFEDERAT = "Конфедерат";
        public const string KARTAHENA = "Картахена";
        public const string KRASOTKA_NENSI = "Красотка Нэнси";
        public const string KROV_I_ZOLOTO = "Кровь и золото";
        public const string LEGKIE_DENGI = "Легкие деньги";
        public const string POKUSHENIE = "Покушение";
        public const string PLANETA_ANUNAK = "Планета Анунак";
        public const string NOCHNIE_STRAJI = "Ночные страхи";
        public const string OSTIVSHIY_SLED = "Остывший след";
        public const string SMERTELNAJA_OPASNOST = "Смертельная опасность";
        public const string KROVAVOE_SHOU = "Кровавое шоу";
        /// <summary>
        /// A few titles contain punctuation, such as the exclamation mark here, the comma in
        /// MILIY_VRAG and the hyphen in IGRA_V_KOSHKI, and it has to be kept wherever the text is
        /// reproduced.
        /// </summary>
        public const string OTDAT_SHVARTOVI = "Отдать швартовы!";
        public const string VETER_PEREMENILSA = "Ветер переменился";
        public const string BUNT_NA_KORABLE = "Бунт на корабле";
        public const string MILIY_VRAG = "Милый враг, мрачный друг";
        public const string LOGOVO_PIRATOV = "Логово пиратов";
        public const string PODGOTOVKA = "Подготовка";
        public const string DOJDLIVIY_DEN = "Дождливый день";
        public const string PEREGOVORI = "Переговоры";
        public const string SHTURM = "Штурм";
        public const string ZENA_SPASENIJA = "Цена спасения";
        public const string JUTKIY_OTEL = "Жуткий отель";
        public const string IGRA_V_KOSHKI = "Игра в Кошки-Мышки";
        public const string LUCHSHIY_DRUG = "Лучший друг";
        public const string NACHALO_PUTI = "Начало пути";
        public const string LOMAYA_PRUTJA = "Ломая прутья";
        public const string PRIGLASHENIE_NA_UJIN = "Приглашение на ужин";
        public const string SNEG_POSLE_ZIMI = "Снег после зимы";
        public const string BOGINA_PRAVOSUDIJA = "Богиня правосудия";
        public const string ALIBI_SMERT = "Алиби смерть";
        public const string MANTIYA_NA_KROVI = "Мантия на крови";
        public const string VASHA_CHEST = "Ваша честь";
        public const string RAY_OBETOVANNIY = "Рай обетованный";
        public const string NA_KRAYU_SVETA = "На краю света";
        public const string VSTRECHA = "Встреча";
        public const string GOST_IZ_DJUNGLEY = "Гость из джунглей";
        public const string KATASTROFA = "Катастрофа";
        public const string SPASATELNAYA_MISSIA = "Спасательная миссия";
        public const string PODVODNUE_TUNNELI = "Подводные туннели";
        public const string BASA_TETIS = "База Тетис";
        public const string TAINA_POSEIDONA = "Тайна Посейдона";
        public const string EVAKUATSIA = "Эвакуация";
        public const string PREDUSTORIA_ROZDENIYA = "Предыстория рождения";
        public const string ZA_STENAMI_ZAMKA = "За стенами замка";
        public const string TAINA_PODZEMELYA = "Тайна подземелья";
        public const string ISKUSHENIYE = "Искушение";
        /// <summary>
        /// The class holds only these constants, with no state or methods.
        /// </summary>
        public const string KLYATVA_POKOINIKU = "Клятва покойнику";
    }
}
