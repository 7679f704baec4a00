using UnityEngine;

namespace RalroLix
{
    /// <summary>
    /// Конфиг с надписями для сцены согласия.
    /// </summary>
    [CreateAssetMenu(menuName = "Galsavel/Consent config")]
    public sealed class ConsentConfig : ScriptableObject
    {
        /// <summary>
        /// Текст над юзер агрементом.
        /// </summary>
        public string AgreementHeaderText
        {
            get
            {
                return _agreementHeaderText;
            }
        }

        /// <summary>
        /// Текстовый файл с юзер агрементом в его полной версии.
        /// </summary>
        public TextAsset AgreementTextAsset
        {
            get
            {
                return _agreementTextAsset;
            }
        }

        /// <summary>
        /// Текст снизу под панелькой согласия.
        /// </summary>
        public string HintText
        {
            get
            {
                return _hintText;
            }
        }

        /// <summary>
        /// Текст Accept.
        /// </summary>
        public string AcceptText
        {
            get
            {
                return _acceptText;
            }
        }

        /// <summary>
        /// Текст Decline.
        /// </summary>
        public string DeclineText
        {
            get
            {
                return _declineText;
            }
        }

        /// <summary>
        /// Текст ссылки на политику.
        /// </summary>
        public string PrivacyLinkText
        {
            get
            {
                return _privacyLinkText;
            }
        }

        /// <summary>
        /// URL на политику конфиденциальности.
        /// </summary>
        public string PrivacyURL
        {
            get
            {
                return _privacyURL;
            }
        }
        
        /// <summary>
        /// Название проекта.
        /// </summary>
        public string ProjectName
        {
            get
            {
                return _projectName;
            }
        }
        
        /// <summary>
        /// Этап сцены согласия.
        /// </summary>
        public string UnityStageText
        {
            get
            {
                return _unityStageText;
            }
        }

        /// <summary>
        /// Название сцены, на которую надо перейти после первого запуска ConsentScene
        /// </summary>
        public string GoToSceneAfterFirstLaunch
        {
            get
            {
                return _goToSceneAfterFirstLaunch;
            }
        }

        /// <summary>
        /// Название сцены, на которую надо перейти после последующих запусков ConsentScene
        /// </summary>
        public string GoToSceneAfterSubsequentLaunch
        {
            get
            {
                return _goToSceneAfterSubsequentLaunch;
            }
        }

        /// <summary>
        /// Текст при попытке отключить Unity SDK, если отключен
        /// </summary>
        public string AlradyDisabledUnitySDKText
        {
            get
            {
                return _alradyDisabledUnitySDKText;
            }
        }
        
        /// <summary>
        /// Загружать сначала ConsentInitializer'а с независимостью от состояния игрока.
        /// </summary>
        public bool AdditiveLoading
        {
            get
            {
                return _additiveLoading;
            }
        }

        [SerializeField]
        private string      _agreementHeaderText;
        [SerializeField]
        private string      _hintText;
        [SerializeField]
        private string      _acceptText;
        [SerializeField]
        private string      _declineText;
        [SerializeField]
        private string      _privacyURL;
        [SerializeField]
        private string      _privacyLinkText;
        [SerializeField]
        private TextAsset   _agreementTextAsset;
        [SerializeField]
        private string      _projectName;

        [SerializeField]
        private string      _unityStageText;
        [SerializeField]
        private string      _goToSceneAfterFirstLaunch;
        [SerializeField]
        private string      _goToSceneAfterSubsequentLaunch;
        [SerializeField]
        private string      _alradyDisabledUnitySDKText;
        [SerializeField]
        private bool        _additiveLoading;
    }
}
