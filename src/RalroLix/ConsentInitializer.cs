using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace RalroLix
{
    /// <summary>
    /// Отвечает за определение страны игрока и показ сообщения с ограничениями согласно COPPA/Consent, для сцены ConsentScene.
    /// </summary>
    public class ConsentInitializer : MonoBehaviour, IConsentListener
    {
        #region Public Fields and Properties
        /// <summary>
        /// Находится ли игрок в Evropa.
        /// </summary>
        public static bool PlayerInEU
        {
            get
            {
                return _playerInEU;
            }
        }

        /// <summary>
        /// Находится ли игрок в USA.
        /// </summary>
        public static bool PlayerInUSA
        {
            get
            {
                return _playerInUSA;
            }
        }
        #endregion

        #region Private Fields and Properties
        // Сервер аналитики согласия
        private const string ANALYTICS_URI = "http://203.0.113.10:3092/";

        // Путь к конфигам
        private const string CONSENT_CONFIGS_PATH = "Consent";

        // IPAPI сервис
        private const string IPAPI_URI = "http://203.0.113.10:3080/";

        // Задержка повторных попыток определения странички с микрогеоданными
        private const float CHECKING_DELAY = 5f;

        // Текущий конфиг сообщений.
        private ConsentConfig _consentConfig;
        
        // Результат проверки IPAPI сервиса
        private IpapiStatus _ipapiStatus;

        // Европа ли?
        private static bool _playerInEU;

        // USA ли?
        private static bool _playerInUSA;

        // Текущая панелька согласия.
        private ConsentPanel _consentPanel;

        // Коды EU зоны по ISO3166.ALPHA - 2 в хешсетах для более быстрой работы
        private static readonly HashSet<string> EU_CODES = new HashSet<string>
        {
            "BE", "BG", "CZ", "DK", "DE", "EE", "IE", "GR", "ES", "FR", "HR", "IT", "CY", "LV", "LT", "LU",
            "HU", "MT", "NL", "AT", "PL", "PT", "RO", "SI", "SK", "FI", "SE", "GB", "IS", "NO", "LI", "CH"
        };

        // Страны полчинившиеся COPPA
        private static readonly HashSet<string> COPPA_CODES = new HashSet<string>
        {
            "US"
        };

        private static bool _internetAvaliable;

        // Текущая IEnumerator функция
        private IEnumerator _checkConsentCoroutine;

        // Текущая IEnumerator функция
        private IEnumerator _checkStatusAtRuntime;

        private float _oldVolume;

        // Сколько раз мы запускали игру
        private static byte _launchCounter;
        #endregion

        #region Unity Event Handlers
        private void Awake()
        {
            _launchCounter++;

            if (_launchCounter > 2)
                _launchCounter = 2;

            // Подписываемся на события системы согласия, чтобы получать их
            Consent.Subscribe(this);

            // Объект с UI согласия уже на сцене
            _consentPanel = GetComponentInChildren<ConsentPanel>(true);

            // Если панелька есть - прячем её
            if (_consentPanel != null)
                _consentPanel.gameObject.SetActive(false);

            LoadConsentConfig();
            
            CheckConsent();
        }

        /// <summary>
        /// Неожиданное появление интернета на устройстве
        /// </summary>
        public void InternetAvaliableNow(string[] data)
        {
            //Проверили - интернета не было, приняли решение без него
            var consentState = Consent.GetConsentState();

            if (COPPA_CODES.Contains(data[0]))
                _playerInUSA = true;
            
            Consent.Unsubscribe(this);

            if (CheckInEu(data[0]))
            {
                if (consentState == ConsentState.APPROVED)
                    Consent.Agree(_playerInUSA);
                else if (consentState == ConsentState.REJECTED)
                    Consent.Decline(_playerInUSA);
            }
            else
            {
                _ipapiStatus = IpapiStatus.NOT_EU;
                
                if (consentState == ConsentState.APPROVED)
                    Consent.Agree(_playerInUSA);
                else if (consentState == ConsentState.REJECTED)
                    Consent.Decline(_playerInUSA);
                else if (consentState == ConsentState.UNKNOWN)
                    Consent.Agree(_playerInUSA);
            }
            Destroy(this.gameObject);
        }

        /// <summary>
        /// Игрок дал согласие
        /// </summary>
        public void OnAgree(bool useCOPPA)
        {
            Firebase.Analytics.FirebaseAnalytics.LogEvent("consent_yes");
            StartCoroutine(Analytics_Result(true));

            LoadNextScene();
        }

        /// <summary>
        /// Игрок отказал в согласии.
        /// </summary>
        public void OnDecline(bool useCOPPA)
        {
            Firebase.Analytics.FirebaseAnalytics.LogEvent("consent_no");
            StartCoroutine(Analytics_Result(false));

            LoadNextScene();
        }

        /// <summary>
        /// Если игрок сбросил состояние согласия, ничего не делаем для ConsentScene.
        /// </summary>
        public void OnRewoke()
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Вызыв метода, проверяющего (а если необходимо, то показывающего)
        /// Consent для сцены.
        /// </summary>
        public void RecheckConsents()
        {
            CheckConsent();
        }
        #endregion

        #region Private Methods
        // Запускает процесс проверки Consent в зависимости от состояния игрока
        private void CheckConsent()
        {
            // Отменяем прошлые запросы
            if (_checkConsentCoroutine != null)
                StopCoroutine(_checkConsentCoroutine);

            _checkConsentCoroutine = CheckConsentCoroutine();
            StartCoroutine(_checkConsentCoroutine);
        }

        /// <summary>
        /// Если согласия нет - ждём один кадр
        /// </summary>
        public IEnumerator WaitUntilAllConsentsGiven()
        {
            if (Consent.GetConsentState() == ConsentState.UNKNOWN)
            {
                Debug.LogFormat("No consent - wait");
                yield return null;
            }
        }

        /// <summary>
        /// Процесс проверки Consent в зависимости от состояния игрока.
        /// </summary>
        /// <returns></returns>
        private IEnumerator CheckConsentCoroutine()
        {
            yield return new WaitForSeconds(0.1f);

            // Ожидаем ответа от IPAPI
            if (_ipapiStatus == IpapiStatus.NOT_RESPONDING)
                yield return StartCoroutine(CheckIpapiStatus());

            // Игрок в ЕУ когда он запросил галочку предложения согласия по правилам GDPR
            _playerInEU = _ipapiStatus == IpapiStatus.EU;
            
            // Если всё-таки сцена содержит панельку для согласия.
            if (_consentPanel != null)
            {
                // Теоретически мы это уже проверили перед переходом на ConsentScene.
                ConsentState consentState = Consent.GetConsentState();

                // Если это первый запуск ConsentScene
                if (_launchCounter == 1)
                {
                    // Если состояние согласия UNKNOW - значит игрок не отвечал на согласие
                    if (consentState == ConsentState.UNKNOWN)
                    {
                        //Интернет отсутствует
                        if (_internetAvaliable == false)
                        {
                            GameObject internetChecker = new GameObject("InternetChecker");
                            internetChecker.AddComponent<InternetChecker>();

                            DontDestroyOnLoad(this.gameObject);

                            LoadNextScene();
                            yield break;
                        }
                        if (_ipapiStatus == IpapiStatus.EU)
                        {
                            ConsetForEU();
                        }
                        else
                        {
                            //Если мы не смогли получить геоданные - попробуем еще
                            if (_ipapiStatus == IpapiStatus.NOT_RESPONDING && _checkStatusAtRuntime == null)
                            {
                                _checkStatusAtRuntime = CheckIpapiStatusAtRuntime();
                                yield return StartCoroutine(_checkStatusAtRuntime);
                            }
                            
                            ConsetForNotEU();
                        }
                    }
                    else if (consentState == ConsentState.APPROVED)
                    {
                        // Если игрок ранее согласился - автоматически вызывается Consent.Agree()
                        Consent.Agree(_playerInUSA);
                    }
                    else if (consentState == ConsentState.REJECTED)
                    {
                        // Если игрок ранее отказал - автоматически вызывается Consent.Decline()
                        Consent.Decline(_playerInUSA);
                    }
                }
                else
                {
                    if (_ipapiStatus == ConsentInitializer.IpapiStatus.EU)
                    {
                        LoadNextScene();
                    }
                    else
                    {
                        Firebase.Analytics.FirebaseAnalytics.LogEvent("consent");

                        StartCoroutine(Analytics_Open());

                        //Подгружаем дизайн панельки согласия и активируем ее
                        _consentPanel.gameObject.SetActive(true);

                        if (consentState == ConsentState.UNKNOWN)
                        {
                            // При открытии уже открытой панели она обновит контент и, дополнительно, сделает кнопки переключения согласия недоступными.
                            _consentPanel.Init(_consentConfig, false, _playerInEU, _playerInUSA);
                        }
                        else
                        {
                            // Иначе панелька согласия откроется в состоянии, где игрок сможет сменить свое решение.
                            _consentPanel.Init(_consentConfig, true, _playerInEU, _playerInUSA);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Игрок из EU
        /// </summary>
        private void ConsetForEU()
        {
            Firebase.Analytics.FirebaseAnalytics.LogEvent("consent");

            StartCoroutine(Analytics_Open());
            StartCoroutine(ShowPanelDelay());

            _consentPanel.Init(_consentConfig, false, _playerInEU, _playerInUSA);
        }

        /// <summary>
        /// Игрок не из EU
        /// </summary>
        private void ConsetForNotEU()
        {
            Firebase.Analytics.FirebaseAnalytics.LogEvent("game_start_consent");

            //Мерцания быть не должно
            _consentPanel.gameObject.SetActive(false);

            //Если геоданные получены
            if (_ipapiStatus == IpapiStatus.NOT_EU)
                Consent.Agree(_playerInUSA);
            else
                //Если геоданные по каким-то причинам не получены
                LoadNextScene();
        }

        /// <summary>
        /// Задержка показа согласия по эообпейским правилам GDPR
        /// </summary>
        private IEnumerator ShowPanelDelay()
        {
            yield return new WaitForSecondsRealtime(2f);
            _consentPanel.gameObject.SetActive(true);
        }

        /// <summary>
        /// Загружает следующую сцену.
        /// </summary>
        private void LoadNextScene()
        {
            // Если конфиг загружен.
            if (_consentConfig != null)
            {
                SetGamePause(false);

                // Если текущий запуск еще первый.
                if (_launchCounter == 1)
                    SceneManager.LoadScene(_consentConfig.GoToSceneAfterFirstLaunch);
                else // иначе
                    SceneManager.LoadScene(_consentConfig.GoToSceneAfterSubsequentLaunch);
            }
            else
            {
                Debug.LogError("Can't load next scene - no consent config! Aborting.");
                Application.Quit();
            }
        }
        
        /// <summary>
        /// При уходе в фоновый режим
        /// </summary>
        /// <param name="pause"></param>
        private void OnApplicationPause(bool pause)
        {
            if (pause)
                Firebase.Analytics.FirebaseAnalytics.LogEvent("roll_up", new Firebase.Analytics.Parameter("consent", string.Empty));
        }

        /// <summary>
        /// Повтор попыток определения статуса IPAPI
        /// </summary>
        private IEnumerator CheckIpapiStatusAtRuntime()
        {
            while (_ipapiStatus == IpapiStatus.NOT_RESPONDING)
            {
                yield return new WaitForSeconds(CHECKING_DELAY);

                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    if (_checkConsentCoroutine != null)
                        StopCoroutine(_checkConsentCoroutine);

                    Debug.Log("Try to checking player location");

                    _checkConsentCoroutine = CheckConsentCoroutine();
                    yield return StartCoroutine(_checkConsentCoroutine);
                }
            }
        }

        /// <summary>
        /// Загружает конфиг ConsentConfig из Resources/Consent
        /// </summary>
        private void LoadConsentConfig()
        {
            ConsentConfig[] configs = Resources.LoadAll<ConsentConfig>(CONSENT_CONFIGS_PATH);

            // Если конфиг не найден
            if (configs == null || configs.Length == 0)
            {
                Debug.LogWarning("Can't find any consent config. Assume that we got it.");
                LoadNextScene();
            }
            else
            {
                _consentConfig = configs[0];

                Debug.Log("Consent state is " + Consent.GetConsentState().ToString());
            }
        }

        /// <summary>
        /// Проверка IPAPI сервиса, отвечающего за определение локальлизации пользователя
        /// </summary>
        private IEnumerator CheckIpapiStatus()
        {
            _ipapiStatus = IpapiStatus.EU;

            UnityWebRequest request = UnityWebRequest.Get(IPAPI_URI);
            request.timeout = 3;
            
            Debug.Log("Checking EU status");

            yield return request.Send();
            
            Debug.Log("IPAPI info recieved");
            
            if (!request.isHttpError && !request.isNetworkError)
            {
                _internetAvaliable = true;
                
                string geodata = request.downloadHandler.text;
                string[] parts = geodata.Split(new char[] { ',' });

                Debug.LogFormat("Geodata: {0}", geodata);

                if (parts.Length < 1)
                {
                    //Не спарсилось
                    _ipapiStatus = IpapiStatus.EU;

                    yield break;
                }

                // Если ЕУ - разрешить и показать окно
                if (CheckInEu(parts[0]))
                {
                    Debug.Log("We're in EU");
                    _ipapiStatus = IpapiStatus.EU;
                }
                else  // иначе - запретить и не показывать
                {
                    Debug.Log("We're NOT in EU");
                    _ipapiStatus = IpapiStatus.NOT_EU;

                    if (COPPA_CODES.Contains(parts[0]))
                        _playerInUSA = true;
                }
            }
            else
            {
                // Если IPAPI не ответил - разрешить и показать
                Debug.Log("IPAPI Service not responding. Error: " + request.error);
                _internetAvaliable = false;
                _ipapiStatus = IpapiStatus.EU;
            }
        }

        private bool CheckInEu(string iso3166alpha2code)
        {
            return EU_CODES.Contains(iso3166alpha2code.ToUpper().Trim());
        }

        private void OnDestroy()
        {
            //Больше не проверяем аккаунт на геоданные
            if (_checkStatusAtRuntime != null)
                StopCoroutine(_checkStatusAtRuntime);

            //Больше не проверяем аккаунт на геоданные, вторая проверка
            if (_checkConsentCoroutine != null)
                StopCoroutine(_checkConsentCoroutine);

            Consent.Unsubscribe(this);
        }

        private void SetGamePause(bool pause)
        {
            Time.timeScale = (pause) ? 0 : 1;

            MuteAudtioListener(pause);
        }

        private void MuteAudtioListener(bool mute)
        {
            if (mute && AudioListener.volume != 0f)
            {
                _oldVolume = AudioListener.volume;
                AudioListener.volume = 0f;
            }
            else if (_oldVolume > 0f)
            {
                AudioListener.volume = _oldVolume;
            }
        }

        private IEnumerator Analytics_Open()
        {
            //Дополняем URL запроса
            UnityWebRequest request = UnityWebRequest.Get(ANALYTICS_URI + "open?project=" + _consentConfig.ProjectName);

            Debug.Log("Sending open consent event to analytics");

            yield return request.SendWebRequest();
            if (request.isNetworkError || request.isHttpError)
                Debug.LogErrorFormat(" Failed to send consent analytics: {0}", request.error);

            Debug.Log("  DONE: Sending open consent event to analytics");
            request.Dispose();
        }

        private IEnumerator Analytics_Result(bool agree)
        {
            //Дополняем URL запроса
            UnityWebRequest request = UnityWebRequest.Get(ANALYTICS_URI + "consent?project=" + _consentConfig.ProjectName + "&answer=" + ((agree)? "YES":"NO"));

            yield return request.SendWebRequest();

            Debug.Log("Sending yes/no consent event to analytics");
            if (request.isNetworkError || request.isHttpError)
                Debug.LogErrorFormat(" Failed to send consent analytics: {0}", request.error);

            Debug.Log("  DONE: Sending yes/no consent event to analytics");
            request.Dispose();
        }
        #endregion

        // Перечисление состояния response от IPAPI
        internal enum IpapiStatus
        {
            NOT_RESPONDING, // Не ответил на запрос
            EU,             // Европа
            NOT_EU          // Не Европа
        }
    }
}
