/*
 * Holds one fan's type and its current RPM, and raises change notification when the RPM is set.
 */
using Infrastructure.Models;
using Prism.Mvvm;

namespace SystemPerformanceMgr.Models
{
	public class FanData : BindableBase
	{
		private int _rpm;
		public FanType Type { get; private set; }

		public int Rpm 
		{ 
			get => _rpm;
			set => SetProperty(ref _rpm, value);
		}

		public FanData(FanType type, int rpm = 0)
		{
			Type = type;
			Rpm = rpm;
		}
	}
}
