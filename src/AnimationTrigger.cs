/*
 * Describes an animation tied to a named property. It holds the property name, an optional tuple
 * of duration, finished callback and easing, and a start condition, and ApplySettings copies the
 * non-null settings onto an Animation.
 */
using System;

namespace Northwoods.Go
{
    public class AnimationTrigger
    {
        internal GraphObject _TargetElement = null;

        private string _PropertyName = default!;
        private StartCondition _StartCondition;
        private (int? Duration, Action<Animation> Finished, EasingFunction Easing)? _AnimationSettings;


        /// <summary>
        /// Supplying settings without a start condition makes the trigger start Immediate;
        /// otherwise the condition falls back to the enum's default value.
        /// </summary>
        public AnimationTrigger(string propertyName, (int? Duration, Action<Animation>? Finished, EasingFunction? Easing)? animationSettings = null, StartCondition? startCondition = null)
        {
            _PropertyName = propertyName;
            _StartCondition = startCondition.GetValueOrDefault();

            _AnimationSettings = null;
            if (animationSettings is not null)
            {
                _AnimationSettings = animationSettings;
                if (startCondition is null) _StartCondition = StartCondition.Immediate;
            }
        }

        /// <summary>
        /// Copies the name, condition and settings, but not _TargetElement.
        /// </summary>
        public AnimationTrigger Copy()
        {
            return new AnimationTrigger(_PropertyName)
            {
                _StartCondition = _StartCondition,
                _AnimationSettings = _AnimationSettings,
            };
        }



        public string PropertyName
        {
            get => _PropertyName;
            set => _PropertyName = value;
        }

        public (int? Duration, Action<Animation>? Finished, EasingFunction? Easing)? AnimationSettings
        {
            get => _AnimationSettings;
            set => _AnimationSettings = value;
        }

        /// <summary>
        /// Does nothing when no settings are set, and each null member leaves the animation's own
        /// value in place.
        /// </summary>
        internal void ApplySettings(Animation animation)
        {
            var animSettings = _AnimationSettings;
            if (animSettings is null) return;


            if (animSettings is not null && animSettings?.Duration is not null) animation.Duration = (int)animSettings?.Duration;
            if (animSettings?.Finished is not null) animation.Finished = animSettings?.Finished;
            if (animSettings?.Easing is not null) animation.Easing = animSettings?.Easing;
        }


        public StartCondition StartCondition
        {
            get => _StartCondition;
            set => _StartCondition = value;
        }
    }
}
