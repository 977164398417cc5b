// Stands in for the Tnk offer-wall plugin (TnkAd), with only what the game calls. The plugin
// answers the object whose name the game passes, through its EventHandler component. Nothing
// leaves the machine and nothing is earned off a device: the offer wall opens (onShow) and is
// closed again (onClose), a point query answers 0 points, and a purchase, with no points to spend,
// buys nothing and answers the balance left (0) with no purchase number.
using System;
using UnityEngine;

namespace TnkAd
{
	public class EventHandler : MonoBehaviour
	{
		public virtual void onShow()
		{
		}

		public virtual void onClose(int type)
		{
		}

		public virtual void onReturnQueryPoint(int point)
		{
		}

		public virtual void onReturnPurchaseItem(long curPoint, long seqId)
		{
		}
	}

	public class Plugin
	{
		// How the offer wall was closed: by the user.
		const int CloseByUser = 0;

		static readonly Plugin instance = new Plugin();

		readonly int points = 0;
		string userName;

		public static Plugin Instance
		{
			get { return instance; }
		}

		public void applicationStarted()
		{
		}

		public void setUserName(string userName)
		{
			this.userName = userName;
		}

		public void popupAdList(string title, string handlerName)
		{
			Console.Out.WriteLine("Tnk: offer wall \"" + title + "\" shown to " + userName + " and closed");
			var handler = Handler(handlerName);
			if (handler == null)
				return;
			handler.onShow();
			handler.onClose(CloseByUser);
		}

		public void queryPoint(string handlerName)
		{
			var handler = Handler(handlerName);
			if (handler != null)
				handler.onReturnQueryPoint(points);
		}

		public void purchaseItem(int cost, string itemName, string handlerName)
		{
			var handler = Handler(handlerName);
			if (handler != null)
				handler.onReturnPurchaseItem(points, 0);
		}

		static EventHandler Handler(string name)
		{
			foreach (var go in Runtime.Objects)
				if (go.name == name && go.GetComponent<EventHandler>() != null)
					return go.GetComponent<EventHandler>();
			return null;
		}
	}
}
