/*
 * Static facade over rating-prompt calls. Each public method forwards its arguments to a matching
 * private static method, unchanged except in SetStrings.
 */
using UnityEngine;

namespace Zenmetor.Appirater
{
	public static class Appirater
	{
		private static void _AppiraterUserDidSignificantEvent() {}
		private static void _AppiraterRateApp() {}
		private static void _AppiraterSetSettings(double daysUntilPrompt, int usesUntilPrompt, 
			int eventsUntilPrompt, double timeBeforeReminding, string url) {}
		private static void _AppiraterSetStrings(string msg, string msgTitle, 
			string msgCancel, string msgRate, string msgLater) {}
		private static void _AppiraterSetReady() {}
		private static void _AppiraterEnteredForeground() {}

		public static void UserDidSignificantEvent()
		{
			_AppiraterUserDidSignificantEvent();
		}
		
		public static void RateApp()
		{
			_AppiraterRateApp();
		}
		
		public static void SetSettings(double daysUntilPrompt, int usesUntilPrompt, int eventsUntilPrompt, 
			double timeBeforeReminding, string url)
		{
			_AppiraterSetSettings(daysUntilPrompt, usesUntilPrompt, eventsUntilPrompt, timeBeforeReminding, 
				url);
		}
		
		public static void SetStrings(string title, string messageBody, string yes, string no, string later)
		{
			// Arguments are reordered for the private signature: messageBody becomes msg and title
			// becomes msgTitle, while no goes to msgCancel and yes to msgRate.
			_AppiraterSetStrings(messageBody, title, no, yes, later);
		}
		
		public static void SetReady()
		{
			_AppiraterSetReady();
		}
		
		public static void EnteredForeground()
		{
			_AppiraterEnteredForeground();
		}
	}
}
