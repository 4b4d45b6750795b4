/*
 * A static facade that serves rewarded videos from whichever provider can supply one. Init turns
 * each provider into its impl once, hooks every impl's reward event, and creates the state
 * context. Show, isAvailable and GetExpectedReward each re-run provider selection first, then
 * delegate to the current state. An ActiveProviderState wraps one provider and hooks its
 * start/finish events only while active. NoAvailableProvidersState answers with nothing available
 * and a zero reward.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using Zenmetor.VideoAds.Providers;
using Zenmetor.VideoAds.Internal;

namespace Zenmetor.VideoAds
{
	public class VideoAds
	{
		#region fields
		/// <summary>
		/// Null until Init; _activeState reads through it, so Show, isAvailable and
		/// GetExpectedReward throw a NullReferenceException if called before Init.
		/// </summary>
		private static StateContext<IVideoAdsState> _context;
		
		private static IVideoAdsState _activeState
		{
			get { return _context.state; }
		}
		
		private static List<IProviderImpl> _providers = null;
		private static string _debugInfo = string.Empty;
		
		private class Logger : LoggerSingleton<Logger>
		{
			public Logger() { SetLoggerName("Package.VideoAds"); }
		}
		#endregion fields

		#region API
		public static void Init( IProvider[] providers )
		{
			// Only the first Init does anything; later calls are ignored whatever providers they
			// pass.
			if( _providers == null )
			{
				_providers = new List<IProviderImpl>();
				StringBuilder debugInfoBuilder = new StringBuilder( string.Empty );
				foreach( var p in providers )
				{
					var impl = p.Init();
					// Rewards are wired for every provider here, not per state, so a reward still
					// reaches onReward after its provider stops being active.
					impl.onReward += OnReward;
					_providers.Add( impl );
					debugInfoBuilder.Append( impl.debugInfo ).Append( "\n" );
				}
				
				_debugInfo = debugInfoBuilder.ToString();
				
				_context = new StateContext<IVideoAdsState>();
				ActivateNextProvider();
			}
		}
		
		public static void Show()
		{
			ActivateNextProvider();
			_activeState.Show();
		}
		
		public static bool isAvailable
		{
			get
			{
				ActivateNextProvider();
				return _activeState.isAvailable;
			}
		}
		
		public static string debugInfo { get { return _debugInfo; } }
		
		public static uint GetExpectedReward()
		{
			ActivateNextProvider();
			return _activeState.GetExpectedReward();
		}
		#endregion
		
		#region events
		public static event Action onStarted = () => {};
		public static event Action onFinished = () => {};
		public static event Action<uint> onReward = ( uint i ) => {};
		#endregion events
		
		#region Logic
		private static void OnReward( uint amount )
		{
			if( onReward != null ) { onReward( amount ); }
		}
		
		/// <summary>
		/// Keeps the current provider while it is available or playing; otherwise picks the first
		/// available one in Init order. If none is found it moves to NoAvailableProvidersState,
		/// skipping the Transit when already there so Enter and Exit don't rerun.
		/// </summary>
		private static void ActivateNextProvider()
		{
			// If there's no active provider or if the active has no available video...
			if( _activeState == null || !_activeState.isAvailable )
			{
				// .. find one which is available.
				foreach( var provider in _providers )
				{
					if( provider.isAvailable )
					{
						_context.Transit( new ActiveProviderState( provider ), null );
						return;
					}
				}
				
				// Otherwise, keep calm and carry on...
				if( _activeState == null || !( _activeState is NoAvailableProvidersState ) )
				{
					_context.Transit( new NoAvailableProvidersState(), null );
				}
			}
		}
		#endregion //Logic
		
		#region inner classes
		/// <summary>
		/// State context manages switching state processors.
		/// </summary>
		private class StateContext<TState> where TState : class, IVideoAdsState
		{
			public TState state{ get; private set; }
			
			/// <summary>
			/// Exits the old state and leaves state null while transitionFunc runs, then enters the
			/// new one; every call here passes null for transitionFunc.
			/// </summary>
			public void Transit( TState toState, Action transitionFunc )
			{
				if( this.state != null ) { this.state.Exit(); }
				this.state = null;
				if( transitionFunc != null ) { transitionFunc(); }
				this.state = toState;
				if( this.state != null ) { this.state.Enter(); }
			}
		}
		
		private class ActiveProviderState : IVideoAdsState
		{
			private IProviderImpl _provider;
			public ActiveProviderState( IProviderImpl provider )
			{
				_provider = provider;
			}
			
			#region IVideoAdsState implementation
			public void Enter()
			{
				_provider.Activate();
				_provider.onStarted += OnStarted;
				_provider.onFinished += OnFinished;
			}
			
			public void Exit()
			{
				_provider.Deactivate();
				_provider.onStarted -= OnStarted;
				_provider.onFinished -= OnFinished;
			}
			
			public void Show()
			{
				// Some providers just lie about their availability, so Show might be called when they are not ready.
				if( _provider.isAvailable )
				{
					// The flag keeps isAvailable true during playback, so selection won't exit
					// this state and unhook OnFinished if the provider reports itself unavailable
					// mid-video.
					_videoIsPlaying = true;
					_provider.Show();
				}
			}
			
			public bool isAvailable { get { return _provider.isAvailable || _videoIsPlaying; } }
			
			public uint GetExpectedReward()
			{
				return _provider.GetExpectedReward();
			}
			#endregion //IVideoAdsState implementation
			
			#region fields
			private bool _videoIsPlaying;
			#endregion fields
			
			#region event handlers
			private void OnStarted()
			{
				if( VideoAds.onStarted != null ) { VideoAds.onStarted(); }
			}
			
			private void OnFinished()
			{
				_videoIsPlaying = false;
				if( VideoAds.onFinished != null ) { VideoAds.onFinished(); }
				
				// With the flag cleared, selection runs again and may switch to another provider
				// if this one has nothing left.
				VideoAds.ActivateNextProvider();
			}
			#endregion event handlers
		}
		
		private class NoAvailableProvidersState : IVideoAdsState
		{
			#region IVideoAdsState implementation
			public void Enter() { }
			public void Exit() { }
			public void Show() { }
			public bool isAvailable { get { return false; } }
			public uint GetExpectedReward() { return 0; }
			#endregion //IVideoAdsState implementation
		}
		
		private interface IVideoAdsState
		{
			void Enter();
			void Exit();
			void Show();
			bool isAvailable { get; }
			uint GetExpectedReward();
		}
		#endregion inner classes
	}
}
