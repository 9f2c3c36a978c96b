using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public static class BonusEventManager
{
	/// <summary>
	/// List of all cached events from Server
	/// </summary>
	static List<EventData> allEventData = new List<EventData> ();

	/// <summary>
	/// Reloads the event data with new cached values. Generally done when the Server responds to a valid (non-null) response JSON
	/// </summary>
	/// <param name="jsonArray">raw Json array from the Server response</param>
	/// <param name="serverTime">server time from the same request form the Server</param>
	public static void ReloadEventData (IEnumerable<object> jsonArray, long serverTime)
	{
		allEventData.Clear ();

		// Wrap our mongo data objects around
		foreach (IDictionary<string, object> json in jsonArray)
		{
			allEventData.Add (new EventData (json, serverTime));
		}

		// Update the sorted list
		allEventData = allEventData.OrderByDescending (i => i.StartDate).ThenBy (i => i.EventID).ToList ();

		// Iterate over our newly sorted list and assign unique LocalIDs, starting from 0
		int newID = 0;
		allEventData.ForEach (i => i.SetLocalID (newID++));

		MailManager.RequestGUIRefresh ();
	}

	/// <summary>
	/// Run once per frame
	/// </summary>
	public static void Update ()
	{
		for (int i = allEventData.Count - 1; i >= 0; i--)
		{
			allEventData [i].Update ();

			// If the time has elapsed, remove it from our list. This data is stale
			if (allEventData [i].TimeBeforeDeactivation <= 0)
			{
				allEventData.RemoveAt (i);
				MailManager.RequestGUIRefresh ();
			}
		}
	}

	/// <summary>
	/// Useful for the GUI side so can access all the bonus data
	/// </summary>
	/// <returns>The all data.</returns>
	public static List<EventData> GetAllData ()
	{
		return allEventData;
	}

	/// <summary>
	/// Quick and dirty manual count of messages that haven't been read
	/// </summary>
	/// <returns>The unread messages.</returns>
	public static int CountUnreadMessages ()
	{
		int unreadMessages = 0;
		foreach (EventData data in allEventData)
		{
			if (!data.IsRead ())
			{
				unreadMessages += 1;
			}
		}
		return unreadMessages;
	}

	/// <summary>
	/// Exclusively contains the Key value and uses whatever passes to be evalulated and
	/// used in the GetFormattedLine.
	/// Is an Abstract class, so the Value doesn't have to be known in the base.
	/// 
	/// It is to be derived and expanded for each encompassed Value type.
	/// </summary>
	public abstract class EventBonus
	{
		protected string BonusKey;

		/// <summary>
		/// Must be overridden by the derived and Value specific class. 
		/// Used to produce a line of the expanded description for the GUI side
		/// </summary>
		/// <returns>The formatted line.</returns>
		public abstract string GetFormattedLine();

		protected string GetTranslatedKey(params object[] parameters)
		{
			return Translate.WithParams("BonusEvent." + BonusKey, parameters);
		}
	}
	/// <summary>
	/// Most common value type.
	/// 
	/// Contains a string Key and a float Value.
	/// </summary>
	public class EventBonusFloat : EventBonus
	{
		float BonusValue;

		public EventBonusFloat(string key, float value)
		{
			this.BonusKey = key;
			this.BonusValue = value;
		}

		/// <summary>
		/// Returns the percentage value of the float. Invokes &lt;yellowy&gt;0%&lt;/&gt;
		/// </summary>
		/// <returns>The formatted line.</returns>
		public override string GetFormattedLine()
		{
			return GetTranslatedKey(this.BonusValue.ToString("<yellowy>0%</>"));
		}
	}
	/// <summary>
	/// When the value is true. This often acts as a purely cosmetic status.
	/// Contains the Key only as no Value is required.
	/// </summary>
	public class EventBonusBool : EventBonus
	{
		public EventBonusBool(string key) 
		{
			this.BonusKey = key;
		}

		public override string GetFormattedLine()
		{
			return GetTranslatedKey();
		}
	}

	/// <summary>
	/// Server format example:
	/// 
	/// {
	///	  "_id" : ObjectId("5240036e70077b66800000e9"),
	///	  "Start" : ISODate("2013-09-24T07:40:00Z"),
	///   "End" : ISODate("2013-09-26T07:40:00Z"),
	///	  "Bonuses" : {
	///		"StarBoost"   : 3,
	///		"CoinBoostX5" : true
	///	  },
	///	  "Translation" : {
	///		"Title"   : { "Id" : "SA0502-Lab-5", "Text" : "Lab Bovione Aird Boost" },
	///		"Body"    : { "Id" : "SA0502-Lab-6", "Text" : "{0}" },
	///		"BodyPar" : { "" : "<yellowy>300%</> Star Score<br><yellowy>500%</> Coins" }
	///		}
	///}
	/// 
	/// </summary>
	public class EventData
	{
		/// <summary>
		/// A local ID that can exist entirely locally per device. Useful to refreshing GUI when content has changed and called
		/// without having to compare JSON chunks.
		/// 
		/// Will always start with 0 and ascend in the same order as observed via the GUI.
		/// </summary>
		public int LocalID { get; private set; }

		/// <summary>
		/// Server's Start date in milliseconds, typically can be used with 'DateTimeOffset.FromUnixTimeMilliseconds()'
		/// </summary>
		public long StartDate { get; private set; }

		/// <summary>
		/// Server's End date in milliseconds, typically can be used with 'DateTimeOffset.FromUnixTimeMilliseconds()'
		/// </summary>
		public long EndDate { get; private set; }

		/// <summary>
		/// Server's Mongo '_id' reference number. This should be unique across all Events
		/// </summary>
		public string EventID { get; private set; }

		/// <summary>
		/// Time before the event starts
		/// </summary>
		public double TimeBeforeActivation { get; private set; }

		/// <summary>
		/// Time before the event ends (this is likely the main countdown value for the GUI)
		/// </summary>
		public double TimeBeforeDeactivation { get; private set; }

		/// <summary>
		/// Total lifetime of event in seconds
		/// </summary>
		public double TotalDuration { get; private set; }

		/// <summary>
		/// A collection of configured bonuses we can parse and display. Keep it generic.
		/// </summary>
		public EventBonus[] Bonuses { get; private set; }

		/// <summary>
		/// Plain Text title that can be sent as a notification
		/// </summary>
		public string TranslatedTitle { get; private set; }

		/// <summary>
		/// Plain Text body that can be sent as a notification
		/// </summary>
		public string TranslatedBody { get; private set; }

		/// <summary>
		/// Constructor performs all the necessary mutations we require to read and display the values post server JSON response
		/// </summary>
		/// <param name="json">A Json chunk as given by the GameSparks Server</param>
		/// <param name="serverTime">The accompanied Server Time</param>
		public EventData (IDictionary<string, object> json,
		                  long serverTime)
		{
			// Cache raw server responses as they are
			this.EventID = (string)((IDictionary<string, object>)json ["_id"]) ["$oid"];
			this.StartDate = SpecialMath.ToLong (json ["Start"]);
			this.EndDate = SpecialMath.ToLong (json ["End"]);
			
			// Compute the time and duration relative to the server time
			this.TimeBeforeActivation = (double)(StartDate - serverTime) / 1000;
			this.TimeBeforeDeactivation = (double)(EndDate - serverTime) / 1000;
			this.TotalDuration = (double)(EndDate - StartDate) / 1000;
			
			// Cache the bonuses
			IDictionary<string, object> jsonBonuses = (IDictionary<string, object>)json ["Bonuses"];

			List<EventBonus> newBonus = new List<EventBonus> ();
			foreach (KeyValuePair<string, object> bonus in jsonBonuses)
			{
				// Booleans exist, only ever return if it is "true"
				if (bonus.Value is bool)
				{
					if ((bool)bonus.Value)
					{
						newBonus.Add (new EventBonusBool (bonus.Key));
					}
				}
				else
				{
					// Take the rest as a float, so basically assume everything is a float
					float bonusValue = SpecialMath.ToFloat (bonus.Value);

					// if the bonus is 1, it makes no translatable impact, so just ignore that Key too
					if (bonusValue != 1.0f)
					{
						newBonus.Add (new EventBonusFloat (bonus.Key, bonusValue));
					}
				}
			}

			Bonuses = newBonus.ToArray ();
			
			// Cache the translations if it exists
			if (json.ContainsKey ("Translation"))
			{
				IDictionary<string, object> jsonTranslated = (IDictionary<string, object>)json ["Translation"];
				if (jsonTranslated.ContainsKey ("Title"))
				{
					TranslatedTitle = MailMessageScript.ExtractText ((IDictionary<string, object>)jsonTranslated ["Title"]);
				}
				else
				{
					TranslatedTitle = null;
				}
				if (jsonTranslated.ContainsKey ("Body"))
				{
					TranslatedBody = MailMessageScript.ExtractText ((IDictionary<string, object>)jsonTranslated ["Body"]);
				}
				else
				{
					TranslatedBody = null;
				}
			}
			else
			{
				TranslatedTitle = null;
				TranslatedBody = null;
			}
		}

		public void SetLocalID (int newID)
		{
			this.LocalID = newID;
		}

		public void Update ()
		{
			// While the event has not started, count down and signal a refresh once it starts in case the GUI is tracking the time left
			if (TimeBeforeActivation > 0)
			{
				TimeBeforeActivation -= CoreScript.DynamicDelta;
				if (TimeBeforeActivation <= 0)
				{
					MailManager.RequestGUIRefresh ();
				}
			}
			TimeBeforeDeactivation -= CoreScript.DynamicDelta;
		}
		
		public bool IsRead ()
		{
			return PlayerPrefs.GetInt ("BonusEventKey:" + EventID, 0) == 1;
		}

		public void MarkAsRead ()
		{	
			PlayerPrefs.SetInt ("BonusEventKey:" + EventID, 1);
			PlayerPrefs.Save ();
		}
	}

}
