// Stands in for the Google Mobile Ads plugin (AdMob; GoogleMobileAds.Api, with only what the game
// calls; its AdFailedToLoadEventArgs is the project's own file). Nothing leaves the machine: a
// banner records LoadAd, Show and Hide as whether it is on screen, and prints each.
using System;

namespace GoogleMobileAds.Api
{
	public enum AdPosition
	{
		Top,
	}

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize("Banner");
		public static readonly AdSize SmartBanner = new AdSize("SmartBanner");

		readonly string name;

		AdSize(string name)
		{
			this.name = name;
		}

		public override string ToString()
		{
			return name;
		}
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class BannerView
	{
		readonly string adUnitId;
		readonly AdSize size;
		readonly AdPosition position;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			this.adUnitId = adUnitId;
			size = adSize;
			this.position = position;
		}

		bool loaded;
		bool shown;

		// A loaded banner is on screen until hidden.
		public void LoadAd(AdRequest request)
		{
			loaded = true;
			shown = true;
			Console.Out.WriteLine("AdMob: banner " + adUnitId + " loaded (" + size + ", " + position + ")");
		}

		public void Show()
		{
			shown = loaded;
			Console.Out.WriteLine("AdMob: banner " + adUnitId + (shown ? " shown" : " not loaded yet"));
		}

		public void Hide()
		{
			if (shown)
				Console.Out.WriteLine("AdMob: banner " + adUnitId + " hidden");
			shown = false;
		}
	}
}

// The game's AdFailedToLoadEventArgs.cs imports this namespace and uses nothing of it; a namespace
// is there for another assembly only with a type in it.
namespace GoogleMobileAds.Common
{
	internal static class NamespaceHolder
	{
	}
}
