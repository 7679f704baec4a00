/*
 * Builds a creative container URL: the remotely loaded container setting plus a folder for the
 * creative type. A relative setting is put under the API base URL.
 */
using CrossPromoSDK.API;
using System.Collections.Generic;


namespace CrossPromoSDK.Configuration
{
	public static class ContainerUrl
	{
		private static readonly Dictionary<Core.CreativeType, string> ContainerPathByType = new Dictionary<Core.CreativeType, string>
		{
			{ Core.CreativeType.HTML5, "/html5/" },
			{ Core.CreativeType.StaticInterstitial, "/image/" },
			{ Core.CreativeType.Video, "/video/" },
		};


		public static string GetUrlForType(Core.CreativeType type)
		{
			// RemoteConfiguration.Load must have set ContainerUrl first. A type missing from the
			// map, such as Banner, throws KeyNotFoundException.
			if(RemoteConfiguration.ContainerUrl.Contains("://"))
			{
				return RemoteConfiguration.ContainerUrl + ContainerPathByType[type];
			}
			else
			{
				return HttpApiClient.BaseUrl + RemoteConfiguration.ContainerUrl + ContainerPathByType[type];
			}
		}
	}
}
