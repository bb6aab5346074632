/*
 * Holds the app start response: an update instruction, the signed-in player's info, four
 * navigation menu definitions (main, player, header, footer), service URLs and support contacts,
 * the hub connection details and the initial notification groups. A non-empty Message marks the
 * start as failed, which IsOK reports.
 */
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;

namespace BrariFen.Mobile.Client.Core.Dto
{
	public class AppStartResult
	{
		public UpdateAction UpdateAction { get; set; }
		public SignInPlayerInfo PlayerInfo { get; set; }
		public List<NavigationMenuItemDto> MenuDefinition { get; set; }
		public List<NavigationMenuItemDto> PlayerMenuDefinition { get; set; }
		public List<NavigationMenuItemDto> HeaderDefinition { get; set; }
		public List<NavigationMenuItemDto> FooterDefinition { get; set; }
		public Urls Urls { get; set; }

		public string Message { get; set; }

		public HubFeed Feed { get; set; }

		public IList<NotificationGroup> Notifications { get; set; }

		/// <summary>
		/// True when Message is null or empty; any text, even whitespace, makes the result not OK.
		/// </summary>
		public bool IsOK()
		{
			return string.IsNullOrEmpty(Message);
		}
	}

	public class HubFeed
	{
		public string HubName { get; set; }
		public string Connection { get; set; }
	}

	public class Urls
	{
		public string Hub { get; set; }
		public string Deposit { get; set; }
		public string Withdraw { get; set; }
		public string Transfer { get; set; }

		public string SupportPhone { get; set; }
		public string SupportPhone2 { get; set; }
		public string SupportEmail { get; set; }

		public string RecoverPassword { get; set; }

	}

	public class UpdateAction
	{
		public string Action { get; set; }
		public bool IsMandatoryUpdate { get; set; }
		public string Data { get; set; }
		public string ReleaseNotes { get; set; }

		public Dictionary<string, string> Parameters { get; set; }
    }
}
