/*
 * Reports an ad's lifecycle to the attribution endpoints as a chain of ids. The fill request
 * yields FillID; the fill sends it and yields ViewID; the view sends that and yields ClickID; the
 * click sends that. The calls must run in this order, each after the previous one completes, or
 * the next call posts a null id. Each id is written onto the advertisement itself, so that object
 * carries the state between calls.
 */
using System;

using UnityEngine;
using UnityEngine.Networking;

using CrossPromoSDK.Advertisement;

using UnityFx.Async;
using UnityFx.Async.Promises;
using CrossPromoSDK.API.Fill;
using CrossPromoSDK.API.View;
using CrossPromoSDK.API.Click;

namespace CrossPromoSDK.Attribution
{
	public static class AttributionManager
	{
		public static IAsyncOperation SendFillRequest(IAdvertisement advertisement)
		{
			var fillRequestParams = new FillRequestParams
			{
				adType = advertisement.Type,
				creativeId = advertisement.Creative._id,
				isCached = advertisement.IsLoadedFromCache,
			};

			return FillAPI.CreateFillRequest(fillRequestParams).Then( (fillRes) =>
			{
				advertisement.FillID = fillRes.fillRequestId;
			});
		}

		public static IAsyncOperation SendFill(IAdvertisement advertisement)
		{
			var fillParams = new FillParams
			{
				adType = advertisement.Type,
				creativeId = advertisement.Creative._id,
				fillRequestId = advertisement.FillID,
				isCached = advertisement.IsLoadedFromCache,
			};

			return FillAPI.CreateFill(fillParams).Then( (fillRes) =>
			{
				advertisement.ViewID = fillRes.viewId;
			});
		}

		public static IAsyncOperation SendView(IAdvertisement advertisement)
		{
			var viewParams = new ViewParams
			{
				adType = advertisement.Type,
				creativeId = advertisement.Creative._id,
				viewId = advertisement.ViewID
			};

			return ViewAPI.CreateView(viewParams).Then( (fillRes) =>
			{
				advertisement.ClickID = fillRes.clickId;
			});
		}

		/// <summary>
		/// Returns the raw click result so the caller can use its redirectUrl. Nothing is stored on
		/// the advertisement.
		/// </summary>
		public static UnityFx.Async.IAsyncOperation<ClickResult> SendClick(IAdvertisement advertisement)
		{
			var clickParams = new ClickParams
			{
				adType = advertisement.Type,
				creativeId = advertisement.Creative._id,
				clickId = advertisement.ClickID,
			};

			return ClickAPI.CreateClick(clickParams);
		}
	}
}
