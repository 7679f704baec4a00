// The two SDKs' sample scenes, which ship with them and which the game does not load: the
// cross-promotion demo screen (an event system, the Load and Show buttons and CrossPromoExample,
// with no auto-load; Show becomes pressable once a promotion has loaded) and the survey sample with
// its button that shows a survey.
using CrossPromoSDK.Example.Scripts;
using ExperimentSDK.Example.Scripts;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
	public static class SampleScenes
	{
		public static CrossPromoExample BuildCrossPromoDemo()
		{
			new GameObject("EventSystem").AddComponent<EventSystem>();
			return Make.Set(new GameObject("CrossPromoExample").AddComponent<CrossPromoExample>(), ("_appKey", Kept.CrossPromoKey), ("_debugMode", true),
				("_activateShowButtonOnLoad", true), ("_loadButton", new GameObject("Load").AddComponent<Button>()), ("_showButton", new GameObject("Show").AddComponent<Button>()));
		}

		public static ExampleScript BuildSurveySample(bool cleanAuth)
		{
			var sample = Make.Set(new GameObject("Example").AddComponent<ExampleScript>(), ("_applicationIdentifier", Kept.SurveyKey), ("_cleanAuth", cleanAuth));
			Host.Bind(Make.Go("Show", sample.transform).AddComponent<Button>().onClick, sample, "InitSurvey");
			return sample;
		}
	}
}
