/*
 * Moves keyboard focus to another element when the user completes input in an Entry. The handler
 * reads the bound TargetElement only when Completed fires, so the target can be set or rebound
 * after the behavior is attached. Attaching to anything other than an Entry subscribes nothing,
 * and detaching removes the handler again.
 */
using System;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Behaviors
{
    public class SetFocusOnEntryCompletedBehavior : Behavior
    {
        public static readonly BindableProperty TargetElementProperty = BindableProperty.Create(
            "TargetElement", typeof(VisualElement), typeof(SetFocusOnEntryCompletedBehavior), null);

        public VisualElement TargetElement
        {
            get => (VisualElement)GetValue(TargetElementProperty);
            set => SetValue(TargetElementProperty, value);
        }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            if (bindable is Entry entry)
            {
                entry.Completed += Entry_Completed;
            }
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            if (bindable is Entry entry)
            {
                entry.Completed -= Entry_Completed;
            }
            base.OnDetachingFrom(bindable);
        }
        private void Entry_Completed(object sender, EventArgs e)
        {
            // Does nothing when no target is set, so an unbound behavior is harmless.
            TargetElement?.Focus();
        }
    }
}
