// Stand-in for the System.Windows.Interactivity (Blend behaviours) assembly: only the trigger-action
// base that Infrastructure's SetFocusTrigger derives from.
namespace System.Windows.Interactivity
{
    /// <summary>An action that a trigger runs; subclasses say what Invoke does.</summary>
    public abstract class TriggerAction : DependencyObject
    {
        protected abstract void Invoke(object parameter);
    }

    /// <summary>A trigger action that works on a target element of type T.</summary>
    public abstract class TargetedTriggerAction<T> : TriggerAction where T : class
    {
        public static readonly DependencyProperty TargetObjectProperty =
            DependencyProperty.Register(nameof(TargetObject), typeof(object), typeof(TargetedTriggerAction<T>));

        public object TargetObject
        {
            get => GetValue(TargetObjectProperty);
            set => SetValue(TargetObjectProperty, value);
        }

        protected T Target => TargetObject as T;
    }
}
