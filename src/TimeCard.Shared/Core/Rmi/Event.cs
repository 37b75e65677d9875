/*
 * Serializable event with an id, an action, optional text and a percent value. The SetText
 * overloads format Text and return the same instance, so they can be chained after the
 * constructor. DeviceEvent adds device ids, a version, an exception and an IP address. Its
 * ToString shows the device id instead of the text.
 */
using System;

namespace Brabenia.TimeCard.Core.Rmi
{
	[Serializable]
	public class Event
	{
		public EventId Id { get; set; }

		public EventAction Action { get; set; }

		public String Text { get; set; }

		public int Percent { get; set; }

		public Event(EventId id, EventAction action, String text = null, int percent = 0)
		{
			Id = id;
			Action = action;
			Text = text;
			Percent = percent;
		}

		public Event SetText(string text)
		{
			Text = text;

			return this;
		}

		public Event SetText(string format, object arg0)
		{
			Text = String.Format(format, arg0);

			return this;
		}

		public Event SetText(string format, object arg0, object arg1)
		{
			Text = String.Format(format, arg0, arg1);

			return this;
		}

		public override string ToString()
		{
			// A null Text prints as empty, for example "Id-Action: ".
			return String.Format("{0}-{1}: {2}", Id.ToString(), Action.ToString(), Text ?? "");
		}
	}

	[Serializable]
	public class DeviceEvent : Event
	{
		public int DeviceId { get; set; }

		public int SubDeviceCount { get; set; }

		public int SubDeviceId { get; set; }

		public String Version { get; set; }

		public Exception Exc { get; set; }

		public string Ip { get; set; }

		public DeviceEvent(EventId id, EventAction action, int deviceId = 0, int subDeviceCount = 0, int subDeviceId = 0, string version = "", Exception ex = null, string ip = null)
			: base(id, action)
		{
			DeviceId = deviceId;
			SubDeviceCount = subDeviceCount;
			SubDeviceId = subDeviceId;
			Exc = ex;
			Version = version;
			Ip = ip;
		}

		public override string ToString()
		{
			return String.Format("{0}-{1}: Device ID: {2}", Id.ToString(), Action.ToString(), DeviceId);
		}
	}
}
