using System;
using System.Collections.Generic;
using UnityEngine;

namespace RalroLix
{
    /// <summary>
    /// Главный класс, отвечающий за взаимодействие с системой COPPA/Consent.
    /// В него можно добавиться, using RalroLix.
    /// Важно! Нельзя создавать новые экземпляры этого класса. Только через статичные переменные и методы!
    /// </summary>
    public static class Consent
    {
        #region Private Fields and Properties
        // Путь к префабу с UI согласия
        private const string CONSENT_PANEL_PATH = "Consent/Panel/ConsentUI";

        // Ключ в PlayerPrefs для сохранения состояния согласия
        private const string CONSENT_KEY = "ralrolix_consent";

        // Ключ в PlayerPrefs для сохранения года рождения игрока
        private const string PLAYER_YEAR_OF_BIRTH = "ralrolix_consent_player_year";

        // Возраст для автоматического отказа
        public const int AGE_FOR_AUTO_REJECT = 13;

        // Загруженный объект с UI согласия
        private static IConsentListener _consentInitializer;
        #endregion

        #region Private Methods
        // Загружаем префаб с UI согласия
        private static void LoadConsentPanel()
        {
            _consentInitializer = UnityEngine.Object.Instantiate(Resources.Load<ConsentInitializer>(CONSENT_PANEL_PATH));
        }
        #endregion

        #region Events And Delegates
        private static event Action<bool> _onAgree;
        private static event Action<bool> _onDecline;
        private static event Action _onRewoke;
        #endregion

        #region Public Methods
        /// <summary>
        /// Записать день рождения игрока. Год - обязательно. Месяц и день — нет.
        /// </summary>
        /// <param name="year">Год рождения</param>
        public static void SetPlayerYear(int year)
        {
            PlayerPrefs.SetInt(PLAYER_YEAR_OF_BIRTH, year);
        }

        /// <summary>
        /// Возвращает год рождения игрока, записанный в PlayerPrefs.
        /// </summary>
        /// <returns></returns>
        public static int GetPlayerYear()
        {
            return PlayerPrefs.GetInt(PLAYER_YEAR_OF_BIRTH, -1);
        }

        /// <summary>
        /// Метод, показывающий, что существует согласие игрока на обработку его перс.данных.
        /// </summary>
        /// <returns>true, если игрок дал согласие</returns>
        public static bool IsPlayerAgree()
        {
            return PlayerPrefs.GetInt(CONSENT_KEY, 0) == (int)ConsentState.APPROVED;
        }

        /// <summary>
        /// Дать согласие и инвокнуть подписчиков
        /// </summary>
        /// <param name="useCOPPA">Действует ли для игрока COPPA</param>
        public static void Agree(bool useCOPPA)
        {
            PlayerPrefs.SetInt(Consent.CONSENT_KEY, (int)ConsentState.APPROVED);

            if (_onAgree != null)
                _onAgree(useCOPPA);
        }

        /// <summary>
        /// Отказать в согласии и инвокнуть подписчиков
        /// </summary>
        /// <param name="useCOPPA">Действует ли для игрока COPPA</param>
        public static void Decline(bool useCOPPA)
        {
            PlayerPrefs.SetInt(Consent.CONSENT_KEY, (int)ConsentState.REJECTED);

            if (_onDecline != null)
                _onDecline(useCOPPA);
        }

        /// <summary>
        /// Обнуление состояния согласия. В этом случае состояние будет сбрасываться на сцене ConsentScene.
        /// </summary>
        public static void Rewoke()
        {
            PlayerPrefs.DeleteKey(Consent.CONSENT_KEY);

            if (_onRewoke != null)
                _onRewoke();
        }

        // Подписка на события системы COPPA
        public static void Subscribe(IConsentListener listener)
        {
            if (_listeners.Contains(listener) == false)
            {
                _onAgree += listener.OnAgree;
                _onDecline += listener.OnDecline;
                _onRewoke += listener.OnRewoke;

                _listeners.Add(listener);
            }
        }

        // Отписка
        public static void Unsubscribe(IConsentListener listener)
        {
            if (_listeners.Contains(listener))
            {
                _onAgree -= listener.OnAgree;
                _onDecline -= listener.OnDecline;
                _onRewoke -= listener.OnRewoke;

                _listeners.Remove(listener);
            }
        }

        /// <summary>
        /// Получение состояния согласия. Неизвестно, если игрок ещё не успел отправиться на сцену ConsentScene.
        /// </summary>
        /// <returns></returns>
        public static ConsentState GetConsentState()
        {
            return (ConsentState)PlayerPrefs.GetInt(CONSENT_KEY, 0);
        }
        #endregion

        private static List<IConsentListener> _listeners = new List<IConsentListener>();
    }
}
