/*
 * Reports an ad's lifecycle to the attribution endpoints as a chain of ids. The fill request
 * yields FillID; the fill sends it and yields ViewID; the view sends that and yields ClickID; the
 * click sends that. Each call waits until the advertisement's previous call has completed, so it
 * posts the id that call returned. Each id is written onto the advertisement itself, so that
 * object carries the state between calls.
 */
using System;
using System.Collections.Generic;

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
			return InTurn(advertisement, () => FillAPI.CreateFillRequest(new FillRequestParams
			{
				adType = advertisement.Type,
				creativeId = advertisement.Creative._id,
				isCached = advertisement.IsLoadedFromCache,
			})).Then( (fillRes) =>
			{
				advertisement.FillID = fillRes.fillRequestId;
			});
		}

		public static IAsyncOperation SendFill(IAdvertisement advertisement)
		{
			return InTurn(advertisement, () => FillAPI.CreateFill(new FillParams
			{
				adType = advertisement.Type,
				creativeId = advertisement.Creative._id,
				fillRequestId = advertisement.FillID,
				isCached = advertisement.IsLoadedFromCache,
			})).Then( (fillRes) =>
			{
				advertisement.ViewID = fillRes.viewId;
			});
		}

		public static IAsyncOperation SendView(IAdvertisement advertisement)
		{
			return InTurn(advertisement, () => ViewAPI.CreateView(new ViewParams
			{
				adType = advertisement.Type,
				creativeId = advertisement.Creative._id,
				viewId = advertisement.ViewID
			})).Then( (viewRes) =>
			{
				advertisement.ClickID = viewRes.clickId;
			});
		}

		/// <summary>
		/// Returns the raw click result so the caller can use its redirectUrl. Nothing is stored on
		/// the advertisement.
		/// </summary>
		public static UnityFx.Async.IAsyncOperation<ClickResult> SendClick(IAdvertisement advertisement)
		{
			return InTurn(advertisement, () => ClickAPI.CreateClick(new ClickParams
			{
				adType = advertisement.Type,
				creativeId = advertisement.Creative._id,
				clickId = advertisement.ClickID,
			}));
		}

		static readonly Dictionary<IAdvertisement, IAsyncOperation> LastReport = new Dictionary<IAdvertisement, IAsyncOperation>();

		// An advertisement's reports go out one after another: each is built and sent once the one
		// before has settled and stored its id.
		static IAsyncOperation<T> InTurn<T>(IAdvertisement advertisement, Func<IAsyncOperation<T>> send)
		{
			var result = new AsyncCompletionSource<T>();
			IAsyncOperation previous;
			LastReport.TryGetValue(advertisement, out previous);
			LastReport[advertisement] = result;
			(previous ?? AsyncResult.FromResult(0)).AddCompletionCallback(_ => send().AddCompletionCallback(op =>
			{
				if (op.IsCompletedSuccessfully) result.TrySetResult(((IAsyncOperation<T>)op).Result);
				else result.TrySetException(op.Exception);
			}));
			return result;
		}
	}
}
