/*
 * Wraps one animation timeline and its own storyboard so a caller can set From, To and Duration in
 * an object initializer and then start it on a dependency property with one Begin call. From and
 * To go through reflection because the Timeline base type does not declare them, so any Timeline
 * subclass with public properties of those names fits.
 */
using System;
using System.Windows.Media.Animation;
using System.Windows;
using System.Reflection;

namespace LiveCoding0827
{
    internal class SimpleAnimation<Type, ValueType> where Type : Timeline, new() where ValueType : struct
    {
        Storyboard storyboard_;
        Timeline animation_;

        /// <summary>
        /// Looks up a public property by name at run time; if the timeline type has none, the
        /// result is default, which is null for the nullable From and To.
        /// </summary>
        private T GetValueUsingRefrection<T>(object obj, string name)
        {
            var property = obj.GetType().GetProperty(name);

            if (property == null)
                return default(T);

            return (T)property.GetValue(obj, null);
        }

        /// <summary>
        /// A missing property makes this do nothing, so From or To set on a timeline without them
        /// is silently ignored.
        /// </summary>
        private void SetValueUsingRefrection<T>(object obj, string name, T value)
        {
            var property = obj.GetType().GetProperty(name);

            if (property == null)
                return;

            property.SetValue(obj, value, null);
        }

        public SimpleAnimation()
        {
            storyboard_ = new Storyboard();
            animation_ = new Type();
        }

        public ValueType? From
        {
            get
            {
                return GetValueUsingRefrection<ValueType?>(animation_, "From");
            }
            set
            {
                SetValueUsingRefrection<ValueType?>(animation_, "From", value);
            }
        }

        public ValueType? To
        {
            get
            {
                return GetValueUsingRefrection<ValueType?>(animation_, "To");
            }
            set
            {
                SetValueUsingRefrection<ValueType?>(animation_, "To", value);

            }
        }

        public Duration Duration
        {
            get
            {
                return animation_.Duration;
            }
            set
            {
                animation_.Duration = value;
            }
        }

        /// <summary>
        /// Target and property are attached to the timeline before it joins the storyboard, and
        /// playback starts at once.
        /// </summary>
        public void Begin(DependencyObject target, DependencyProperty prop)
        {
            Storyboard.SetTarget(animation_, target);
            Storyboard.SetTargetProperty(animation_, new PropertyPath(prop));
            storyboard_.Children.Add(animation_);
            storyboard_.Begin();
        }
    }
}
