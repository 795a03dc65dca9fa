/*
 * Gives global access to shared service instances. Each one is created lazily on first request and
 * then reused. The static fields are the only state and nothing here resets them, so every caller
 * of a getter shares one instance.
 */
using WelveRa.Interaction;
using WelveRa.Services.Data;
using WelveRa.Services.Location;
using WelveRa.Services.MixedReality;
using WelveRa.Services.Multiuser;

namespace WelveRa.Services
{
	public static class ServiceLocator
	{
		private static DataService _dataService;
		private static UserAccessControl _userAccessService;
		private static IMixedRealityService _mixedRealityService;
		private static ILocationService _locationService;
		private static INetworkService _networkService;
		private static IModelInteraction _modelInteraction;
		
		public static DataService GetDataService()
		{
			if (_dataService == null)
			{
				_dataService = new DataService();
			}
			return _dataService;
		}

		public static UserAccessControl UserAccessService
		{
			get
			{
				if (_userAccessService == null)
				{
					_userAccessService = new UserAccessControl();
				}
				return _userAccessService;
			}
		}

		public static IMixedRealityService GetMixedRealityService()
		{
			if (_mixedRealityService == null)
			{
				_mixedRealityService = new MixedRealityService();
			}
			return _mixedRealityService;
		}

		public static ILocationService GetLocationService()
		{
			if (_locationService == null)
			{
				_locationService = new LocationServiceUnity(false);
			}
			return _locationService;
		}

		/// <summary>
		/// Same lazy creation as the other getters, written with the null-coalescing operator: the
		/// assignment runs only while the field is null.
		/// </summary>
		public static INetworkService GetNetworkService()
		{
			return _networkService ?? (_networkService = new NetworkService());
		}

		public static IModelInteraction GetModelInteraction()
		{
			if (_modelInteraction == null)
			{
				// The choice is made once, on the first call. The editor and a Windows player get
				// the Editor variant, and every other platform gets the touch variant.
				if (UnityEngine.Application.isEditor || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer)
				{
					_modelInteraction = new EditorModelInteraction();
				}
				else
				{
					_modelInteraction = new TouchModelInteraction();
				}
			}
			return _modelInteraction;
		}
	}
}
