/*
 * Static entry point of the survey module. Initialize authorizes the device once, using a base64
 * device fingerprint, and schedules creation of the loading overlay on the main thread. Display
 * shows that overlay, creates a survey, opens it and resolves when the survey finishes or fails,
 * with a 16-second timeout until its page loads. An INVALID_TOKEN error clears the token and
 * retries. Vote posts one chosen variant. Display depends on the shared _preloader, so Initialize
 * must have run and the main thread must have processed its queue first.
 */
using System;
using ExperimentSDK.API.Auth;
using ExperimentSDK.API.Display;
using ExperimentSDK.API.Survey;
using ExperimentSDK.API.Vote;
using ExperimentSDK.Display;
using ExperimentSDK.Scripts;
using ExperimentSDK.Util;
using UnityFx.Async;
using UnityFx.Async.Promises;

namespace ExperimentSDK
{
    public static class ExperimentManager
    {
        /// <summary>
        /// Set in the completion callback whether initialization succeeded or failed, so later
        /// Initialize calls skip InternalInit.
        /// </summary>
        private static bool _isInitialized;
        private static string _applicationIdentifier;
        private static Preloader _preloader;
        
        /// <summary>
        /// When already initialized, this calls onInitialized at once and returns an operation that
        /// has already completed.
        /// </summary>
        public static IAsyncOperation Initialize(string applicationIdentifier, Callback<string> onError = null, Callback onInitialized = null)
        {
            if (_isInitialized == false)
            {
                var op = InternalInit(applicationIdentifier);
                op.AddCompletionCallback(res =>
                {
                    _isInitialized = true;

                    if (res.Exception != null)
                    {
                        onError?.Invoke($"{res.Exception}");
                    }
                    else
                    {
                        onInitialized?.Invoke();
                    }
                });

                return op;
            }

            onInitialized?.Invoke();
            return AsyncResult.FromResult<object>(null);
        }

        private static IAsyncOperation InternalInit(string applicationIdentifier)
        {
            _applicationIdentifier = applicationIdentifier;
            
            // The overlay is created later, in MainThread's Update, so _preloader stays null until
            // that queue has run.
            MainThread.Post(() =>
            {
                _preloader = _preloader ?? new Preloader();
            });
            
            // An existing authorization skips the request and completes at once.
            if(AuthorizationManager.IsAuthorized) 
                return AsyncResult.FromResult<object>(null);
            
            var serializedFingerprint = Convert.ToBase64String(DeviceFingerprint.GetDeviceFingerprint());

            var authParams = new AuthParams()
            {
                applicationIdentifier = applicationIdentifier,
                deviceIdentifier = serializedFingerprint
            };

            return AuthorizationManager.AuthorizeAsync(authParams);
        }

        /// <summary>
        /// Builds the vote request from the survey id and timestamp and the variant's id, hmac and
        /// salt.
        /// </summary>
        public static void Vote(Survey survey, Variant variant, Callback<string> onError = null, Callback onResult = null)
        {
            var voteParams = new VoteParams()
            {
                surveyId = survey.id,
                variantId = variant.id,
                hmac = variant.hmac,
                salt = variant.salt,
                timestamp = survey.timestamp
            };

            // PostVote takes the result callback before the error callback, the reverse of this
            // method's parameters.
            VoteAPI.PostVote(voteParams, onResult, onError);
        }

        /// <summary>
        /// The 16000 ms limit runs from this call until the page says LOAD (or the display settles
        /// first); then the time is the player's. Only one of the timeout and the display's end calls
        /// back. Both the normal path and the timeout path hide the overlay.
        /// </summary>
        public static IAsyncOperation Display(Callback<string> onError = null, Callback onFinish = null, Callback onDisplay = null)
        {
            var loaded = new AsyncCompletionSource();
            IAsyncOperation op = null;
            return TimeoutAsync.Run(() =>
            {
                op = InternalDisplay(() => { loaded.TrySetCompleted(); onDisplay?.Invoke(); });
                op.AddCompletionCallback(x =>
                {
                    if (loaded.TrySetCompleted() == false && loaded.IsFaulted)
                        return;
                    _preloader.Hide();
                    
                    if (x.Exception != null)
                    {
                        onError?.Invoke($"{x.Exception}");
                    }
                    else
                    {
                        onFinish?.Invoke();   
                    }
                });

                return loaded;
            }, 16000, () =>
            {
                loaded.TrySetException(new Exception("timeout"));
                _preloader.Hide();
                onError?.Invoke("timeout");   
            }).Then(() => op);
        }

        private static IAsyncOperation InternalDisplay(Callback onDisplay = null)
        {
            // Returned at once and settled later by display events or by the retry path.
            var op = new AsyncCompletionSource();

            _preloader.Show();
            
            SurveyAPI.CreateSurvey()
                .Then(survey =>
                {
                    var display = SurveyDisplay.Open(survey);

                    display.OnLoad += () =>
                    {
                        onDisplay?.Invoke();
                        display.Display();
                        // The overlay is hidden as soon as the survey has loaded, not only when it
                        // finishes.
                        _preloader.Hide();
                    };

                    // The Try* setters are used because an error and a finish, or a retry, may
                    // each try to settle the same operation.
                    display.OnError += (err) => { op.TrySetException(new Exception(err)); };
                    display.OnFinish += () => { op.TrySetCompleted(); };
                }).Catch(err =>
                {
                    // Failure is detected by matching the text of the error message.
                    if (err.Message.Contains("INVALID_TOKEN"))
                    {
                        AuthorizationManager.ClearStoredToken();
                        _isInitialized = false;
                        // Retries the display only after Initialize's operation completes. The
                        // retry's result settles op.
                        Initialize(_applicationIdentifier)
                            .Then(() => InternalDisplay(onDisplay))
                            .Then(() => { op.TrySetCompleted(); })
                            .Catch(error => op.TrySetException(error));
                    }
                    else
                    {
                        op.TrySetException(err);
                    }
                });
            
            return op;
        }

        public static void ClearStoredToken()
        {
            AuthorizationManager.ClearStoredToken();
        }
    }
}
