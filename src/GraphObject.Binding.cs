namespace Northwoods.Go
{
    public partial class GraphObject
    {
        internal void RemoveTrigger(AnimationTrigger trigger) { throw new NotImplementedException(); }
        private protected T Apply<T>(Action<T> func) where T : GraphObject { throw new NotImplementedException(); }
        private protected T Bind<T>(IEnumerable<Binding> bindings) where T : GraphObject { throw new NotImplementedException(); }
        private protected T Bind<T>(params Binding[] bindings) where T : GraphObject { throw new NotImplementedException(); }
        private protected T Bind<T>(string targetprop, string sourceprop, SimpleConversion? conv, BackConversion? backconv = null) where T : GraphObject { throw new NotImplementedException(); }
        private protected T Bind<T>(string targetprop, string sourceprop, SimpleConversion? conv, SimpleConversion? backconv) where T : GraphObject { throw new NotImplementedException(); }
        private protected T Bind<T>(string targetprop, string sourceprop, TargetConversion? conv = null, BackConversion? backconv = null) where T : GraphObject { throw new NotImplementedException(); }
        private protected T Bind<T>(string targetprop, string sourceprop, TargetConversion? conv, SimpleConversion? backconv) where T : GraphObject { throw new NotImplementedException(); }
        private protected T Set<T>(T obj) where T : GraphObject { throw new NotImplementedException(); }
        private protected T Set<T>(object props) where T : GraphObject { throw new NotImplementedException(); }
        private protected T Set<T>(string propertyname, object? value) where T : GraphObject { throw new NotImplementedException(); }
        private protected T Trigger<T>(IEnumerable<AnimationTrigger> triggers) where T : GraphObject { throw new NotImplementedException(); }
        private protected T Trigger<T>(params AnimationTrigger[] triggers) where T : GraphObject { throw new NotImplementedException(); }
        private protected T Trigger<T>(string propertyName, (int? duration, Action<Animation>, EasingFunction)? animationSettings = null, StartCondition? startCondition = null) where T : GraphObject { throw new NotImplementedException(); }
        private protected virtual void ApplyProtected(GraphObject target) { throw new NotImplementedException(); }
        public GraphObject Bind(IEnumerable<Binding> bindings) { throw new NotImplementedException(); }
        public GraphObject Bind(params Binding[] bindings) { throw new NotImplementedException(); }
        public GraphObject Bind(string prop, SimpleConversion conv, BackConversion? backconv = null) { throw new NotImplementedException(); }
        public GraphObject Bind(string prop, SimpleConversion conv, SimpleConversion backconv) { throw new NotImplementedException(); }
        public GraphObject Bind(string prop, TargetConversion conv, SimpleConversion backconv) { throw new NotImplementedException(); }
        public GraphObject Bind(string prop, TargetConversion? conv = null, BackConversion? backconv = null) { throw new NotImplementedException(); }
        public GraphObject Bind(string targetprop, string sourceprop, SimpleConversion conv, BackConversion? backconv = null) { throw new NotImplementedException(); }
        public GraphObject Bind(string targetprop, string sourceprop, SimpleConversion conv, SimpleConversion backconv) { throw new NotImplementedException(); }
        public GraphObject Bind(string targetprop, string sourceprop, TargetConversion conv, SimpleConversion backconv) { throw new NotImplementedException(); }
        public GraphObject Bind(string targetprop, string sourceprop, TargetConversion? conv = null, BackConversion? backconv = null) { throw new NotImplementedException(); }
        public GraphObject Set(object props) { throw new NotImplementedException(); }
        public GraphObject Set(string propertyname, object? value) { throw new NotImplementedException(); }
        public GraphObject Trigger(IEnumerable<AnimationTrigger> triggers) { throw new NotImplementedException(); }
        public GraphObject Trigger(params AnimationTrigger[] triggers) { throw new NotImplementedException(); }
        public GraphObject Trigger(string propertyName, (int? duration, Action<Animation>, EasingFunction)? animationSettings = null, StartCondition? startCondition = null) { throw new NotImplementedException(); }
    }
}
