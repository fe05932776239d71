using ReactiveUI;

namespace Galbetor.UI.Macro.Actions
{
    public class MacroIntervalItemViewModel : MacroItemBaseViewModel
	{
		private uint _Interval;
		public MacroIntervalItemViewModel(uint interval)
		{
			this.Interval = interval;
		}

		/// <summary>
		/// Wait time of the step; unsigned, so it is never negative.
		/// </summary>
		public uint Interval
		{
			get => _Interval;
			set
			{
				this.RaiseAndSetIfChanged(ref _Interval, value);
			}
		}
	}
}
