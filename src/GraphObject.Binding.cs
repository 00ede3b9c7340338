namespace Northwoods.Go
{
    public partial class GraphObject
    {
        #region bindings

        internal List<Binding> _Binds;

        private void _Bind(Binding binding)
        {
            // Setting the target here spares the binding a search for its element.
            binding._TargetElement = this;
            Panel bindpanel = (this as Panel ?? Panel)?.FindBindingPanel();
            // once the panel that supplies the data has evaluated its bindings, they are fixed
            if (bindpanel != null && bindpanel.IsBindingPanelFrozen())
            {
                Trace.Error("Cannot add a Binding to a GraphObject whose binding panel is already frozen: " + binding + " on " + this);
                return;
            }
            if (_Binds == null) _Binds = new List<Binding>();
            _Binds.Add(binding);
        }

        /// <summary>
        /// Called after a property of this object changed: two-way bindings of the property write the new value
        /// back to the data of the binding panel (unless the diagram skips model source bindings, as it does while
        /// it applies data to targets), and a trigger for the property animates the change.
        /// </summary>
        internal void NotifyBindingsAndTriggers(string propertyname, object oldval, object newval)
        {
            // the data gets the new value before a trigger puts the old one back for its first frame
            if (_Binds != null)
            {
                Diagram diagram = Diagram;
                Panel bindpanel = (this as Panel ?? Panel)?.FindBindingPanel();
                object data = bindpanel?.Data;
                if (diagram != null && !diagram.SkipsModelSourceBindings && data != null)
                {
                    foreach (var bind in _Binds.ToArray()) bind.UpdateSource(this, data, propertyname, bindpanel);
                }
            }
            if (_Triggers != null) StartTrigger(propertyname, oldval, newval);
        }

        /// <summary>
        /// Gives a copy of this object the same bindings (the list is shared, as Row/ColumnDefinition copies share
        /// theirs), copies of the triggers, and, for a panel, its own copy of the Data.
        /// </summary>
        internal void CopyBindingsTo(GraphObject copy)
        {
            copy._Binds = _Binds;
            copy._Triggers = null;
            copy._TriggerAnimations = null;
            if (_Triggers != null) copy.Trigger<GraphObject>(_Triggers);
            if (this is Panel panel) panel.CopyDataTo((Panel)copy);
        }

        private protected T Bind<T>(IEnumerable<Binding> bindings) where T : GraphObject
        {
            if (bindings != null) foreach (var bind in bindings) if (bind != null) _Bind(bind);
            return (T)this;
        }

        private protected T Bind<T>(params Binding[] bindings) where T : GraphObject
        {
            return Bind<T>((IEnumerable<Binding>)bindings);
        }

        private protected T Bind<T>(string targetprop, string sourceprop, SimpleConversion? conv, BackConversion? backconv = null) where T : GraphObject
        {
            if (targetprop != null && sourceprop != null) _Bind(new Binding(targetprop, sourceprop, conv, backconv));
            return (T)this;
        }

        private protected T Bind<T>(string targetprop, string sourceprop, SimpleConversion? conv, SimpleConversion? backconv) where T : GraphObject
        {
            if (targetprop != null && sourceprop != null) _Bind(new Binding(targetprop, sourceprop, conv, backconv));
            return (T)this;
        }

        private protected T Bind<T>(string targetprop, string sourceprop, TargetConversion? conv = null, BackConversion? backconv = null) where T : GraphObject
        {
            if (targetprop != null && sourceprop != null) _Bind(new Binding(targetprop, sourceprop, conv, backconv));
            return (T)this;
        }

        private protected T Bind<T>(string targetprop, string sourceprop, TargetConversion? conv, SimpleConversion? backconv) where T : GraphObject
        {
            if (targetprop != null && sourceprop != null) _Bind(new Binding(targetprop, sourceprop, conv, backconv));
            return (T)this;
        }

        /// <summary>Adds bindings to this object; returns this object.</summary>
        public GraphObject Bind(IEnumerable<Binding> bindings) => Bind<GraphObject>(bindings);
        /// <summary>Adds bindings to this object; returns this object.</summary>
        public GraphObject Bind(params Binding[] bindings) => Bind<GraphObject>(bindings);
        /// <summary>Binds a property to the data property of the same name; returns this object.</summary>
        public GraphObject Bind(string prop, SimpleConversion conv, BackConversion? backconv = null) => Bind<GraphObject>(prop, prop, conv, backconv);
        /// <summary>Binds a property to the data property of the same name; returns this object.</summary>
        public GraphObject Bind(string prop, SimpleConversion conv, SimpleConversion backconv) => Bind<GraphObject>(prop, prop, conv, backconv);
        /// <summary>Binds a property to the data property of the same name; returns this object.</summary>
        public GraphObject Bind(string prop, TargetConversion conv, SimpleConversion backconv) => Bind<GraphObject>(prop, prop, conv, backconv);
        /// <summary>Binds a property to the data property of the same name; returns this object.</summary>
        public GraphObject Bind(string prop, TargetConversion? conv = null, BackConversion? backconv = null) => Bind<GraphObject>(prop, prop, conv, backconv);
        /// <summary>Binds a target property to a data property; returns this object.</summary>
        public GraphObject Bind(string targetprop, string sourceprop, SimpleConversion conv, BackConversion? backconv = null) => Bind<GraphObject>(targetprop, sourceprop, conv, backconv);
        /// <summary>Binds a target property to a data property; returns this object.</summary>
        public GraphObject Bind(string targetprop, string sourceprop, SimpleConversion conv, SimpleConversion backconv) => Bind<GraphObject>(targetprop, sourceprop, conv, backconv);
        /// <summary>Binds a target property to a data property; returns this object.</summary>
        public GraphObject Bind(string targetprop, string sourceprop, TargetConversion conv, SimpleConversion backconv) => Bind<GraphObject>(targetprop, sourceprop, conv, backconv);
        /// <summary>Binds a target property to a data property; returns this object.</summary>
        public GraphObject Bind(string targetprop, string sourceprop, TargetConversion? conv = null, BackConversion? backconv = null) => Bind<GraphObject>(targetprop, sourceprop, conv, backconv);

        #endregion

        #region setters

        // one default instance per type, holding the values that Set(T obj) does not copy
        private static readonly Dictionary<Type, GraphObject> _DefaultInstances = new Dictionary<Type, GraphObject>();

        private protected T Set<T>(T obj) where T : GraphObject
        {
            if (obj != null) obj.ApplyProtected(this);
            return (T)this;
        }

        private protected T Set<T>(object props) where T : GraphObject
        {
            if (props != null)
            {
                foreach (var p in props.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    Set<T>(p.Name, p.GetValue(props));
                }
            }
            return (T)this;
        }

        private protected T Set<T>(string propertyname, object? value) where T : GraphObject
        {
            if (propertyname != null) ModelHelper.PropertySet(this, propertyname, value, false);
            return (T)this;
        }

        private protected T Apply<T>(Action<T> func) where T : GraphObject
        {
            func((T)this);
            return (T)this;
        }

        /// <summary>
        /// Copies this described object's settings to target: every public writable property whose value differs
        /// from that of a new object of the same type (event handlers included), the bindings and copies of the triggers.
        /// </summary>
        private protected virtual void ApplyProtected(GraphObject target)
        {
            Type type = GetType();
            GraphObject cached;
            lock (_DefaultInstances)
            {
                if (!_DefaultInstances.TryGetValue(type, out cached))
                {
                    cached = _DefaultInstances[type] = (GraphObject)Activator.CreateInstance(type, true);
                }
            }
            foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.GetSetMethod() == null || p.GetGetMethod() == null || p.GetIndexParameters().Length > 0) continue;
                if (!p.DeclaringType.IsInstanceOfType(target)) continue;
                object val = p.GetValue(this);
                object cval = p.GetValue(cached);
                if (val == null && cval == null) continue;
                if (val != null && val.Equals(cval)) continue;
                ModelHelper.SafePropertySet(target, p, val);
            }
            if (_Binds != null) target.Bind<GraphObject>(_Binds);
            if (_Triggers != null) target.Trigger<GraphObject>(_Triggers);
        }

        /// <summary>Sets the properties named by the public properties of props; returns this object.</summary>
        public GraphObject Set(object props) => Set<GraphObject>(props);
        /// <summary>Sets the named property; returns this object.</summary>
        public GraphObject Set(string propertyname, object? value) => Set<GraphObject>(propertyname, value);

        #endregion

        #region triggers

        internal List<AnimationTrigger> _Triggers;
        // the running animation that each trigger started
        internal Dictionary<AnimationTrigger, Animation> _TriggerAnimations;

        private protected T Trigger<T>(IEnumerable<AnimationTrigger> triggers) where T : GraphObject
        {
            if (triggers == null) return (T)this;
            foreach (var trigger in triggers.ToArray())
            {
                if (trigger == null) continue;
                // a trigger belongs to one object; one that is already used elsewhere is copied
                var t = trigger._TargetElement == null || trigger._TargetElement == this ? trigger : trigger.Copy();
                t._TargetElement = this;
                if (_Triggers == null) _Triggers = new List<AnimationTrigger>();
                if (!_Triggers.Contains(t)) _Triggers.Add(t);
            }
            return (T)this;
        }

        private protected T Trigger<T>(params AnimationTrigger[] triggers) where T : GraphObject
        {
            return Trigger<T>((IEnumerable<AnimationTrigger>)triggers);
        }

        private protected T Trigger<T>(string propertyName, (int? duration, Action<Animation>, EasingFunction)? animationSettings = null, StartCondition? startCondition = null) where T : GraphObject
        {
            return Trigger<T>(new AnimationTrigger(propertyName, animationSettings, startCondition));
        }

        /// <summary>Adds animation triggers to this object; returns this object.</summary>
        public GraphObject Trigger(IEnumerable<AnimationTrigger> triggers) => Trigger<GraphObject>(triggers);
        /// <summary>Adds animation triggers to this object; returns this object.</summary>
        public GraphObject Trigger(params AnimationTrigger[] triggers) => Trigger<GraphObject>(triggers);
        /// <summary>Adds an animation trigger for the named property; returns this object.</summary>
        public GraphObject Trigger(string propertyName, (int? duration, Action<Animation>, EasingFunction)? animationSettings = null, StartCondition? startCondition = null) => Trigger<GraphObject>(propertyName, animationSettings, startCondition);

        /// <summary>
        /// Forgets the animation that the trigger started on this object, once that animation has completed,
        /// so that the next change of the property starts a new one.
        /// </summary>
        internal void RemoveTrigger(AnimationTrigger trigger)
        {
            if (_TriggerAnimations != null && trigger != null) _TriggerAnimations.Remove(trigger);
        }

        // Animates a change of a property that has a trigger, from the old value to the new one, instead of
        // letting it jump. Changes made by running animations, before the initial layout, or while the manager is
        // disabled are not animated.
        private void StartTrigger(string propertyname, object oldval, object newval)
        {
            AnimationTrigger trigger = _Triggers.Find(t => string.Equals(t.PropertyName, propertyname, StringComparison.OrdinalIgnoreCase));
            if (trigger == null || oldval == null || newval == null || oldval.Equals(newval)) return;
            Diagram diagram = Diagram;
            if (diagram == null || !diagram.IsInitialLayoutCompleted) return;
            AnimationManager am = diagram.AnimationManager;
            if (am == null || !am.IsEnabled || am.IsTicking || am._AvoidTriggers) return;
            StartCondition cond = trigger.StartCondition;
            if (cond == StartCondition.Bundled || (cond == StartCondition.Default && am._PendingAnimation))
            {
                // joins the default animation, which the diagram's next update begins
                if (am._PendingAnimation) am._AnimationReasons.Add("Trigger");
                else if (!am.PrepareAutomaticAnimation("Trigger")) return;
                am.DefaultAnimation.Add(this, propertyname, oldval, newval);
                diagram.RequestUpdate();
                return;
            }
            // a new change replaces the running animation of the same trigger, going on from the current value
            if (_TriggerAnimations != null && _TriggerAnimations.TryGetValue(trigger, out Animation running)) running.Stop();
            var anim = new Animation();
            trigger.ApplySettings(anim);
            anim._Trigger = trigger;
            anim._TriggerTarget = this;
            anim.Add(this, propertyname, oldval, newval);
            if (_TriggerAnimations == null) _TriggerAnimations = new Dictionary<AnimationTrigger, Animation>();
            _TriggerAnimations[trigger] = anim;
            anim.Start();
            if (!anim.IsAnimating)
            {
                _TriggerAnimations.Remove(trigger);
                return;
            }
            // shows the start value at once rather than the new value until the first frame
            am.SkipState();
            anim.ModifyObjects(0);
            am.RestoreState();
        }

        #endregion
    }
}
