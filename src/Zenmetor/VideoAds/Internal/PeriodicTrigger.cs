/*
 * Counts Update frames while triggering is on and fires triggerAction at ever longer gaps that
 * approach 5000 frames; StartTriggering resets the counters and StopTriggering only pauses
 * counting.
 */
using UnityEngine;
using System;

namespace Zenmetor.VideoAds.Internal
{
	/// <summary>
	/// Runs <see cref="triggerAction"/> once every once in a while. There is no guarantee on the distribution...
	/// </summary>
	public class PeriodicTrigger : MonoBehaviour
	{
		#region fields
		private const ulong _maxUpdates = 5000;
		private const ulong _minUpdates = 200;
		private ulong _updatesCount;
		private ulong _nextUpdateToGo;
		private ulong _currentStep;
		private bool _triggering;

		private class Logger : LoggerSingleton<Logger>
		{
			public Logger() { SetLoggerName("Package.VideoAds.PeriodicTrigger"); }
		}
		#endregion //fields
		
		#region API
		public event Action triggerAction;
		
		public void StartTriggering()
		{
			_updatesCount = 0;
			_currentStep = 0;
			// A target of 0 makes the very first Update after starting fire.
			_nextUpdateToGo = 0;
			_triggering = true;
		}
		
		public void StopTriggering()
		{
			_triggering = false;
		}
		#endregion //API
		
		#region Logic
		private bool TriggerOnThisUpdate()
		{
			_updatesCount++;
		
			if( _updatesCount >= _nextUpdateToGo )
			{
				_currentStep++;
				_updatesCount = 0;
				var actualSteps = ( _maxUpdates - _minUpdates );
				// Gap = 200 + 4800*(1 - 1/step): step 1 gives 200, step 2 gives 2600, step 3 gives
				// 3400, approaching but never reaching 5000. The counter restarts at 0 and is
				// incremented before the compare, so the next trigger comes exactly that many
				// updates later.
				_nextUpdateToGo = _minUpdates + (ulong)( actualSteps * ( 1f - 1f / (float)_currentStep ) );
				return true;
			}
			
			return false;
		}
		#endregion //Logic
		
		#region MonoBehaviour implementation
		private void Update()
		{
			// Plus, the update rate should decay...
			if( _triggering && TriggerOnThisUpdate() && triggerAction != null )
			{
				triggerAction();
			}
		}
		#endregion //MonoBehaviour implementation
	}
}
