// Stand-in for MvvmCross.Binding.BindingContext: the fluent binding set, applied as Xamarin.Forms bindings to the owner's view model.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using MvvmCross.Base;
using Xamarin.Forms;

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContextOwner
    {
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TOwner, TSource> CreateBindingSet<TOwner, TSource>(this TOwner owner) where TOwner : class, IMvxBindingContextOwner
            => new MvxFluentBindingDescriptionSet<TOwner, TSource>(owner);
    }

    public class MvxFluentBindingDescriptionSet<TOwner, TSource> where TOwner : class, IMvxBindingContextOwner
    {
        private readonly TOwner _owner;
        private readonly List<Action> _bindings = new List<Action>();

        public MvxFluentBindingDescriptionSet(TOwner owner)
        {
            _owner = owner;
        }

        public MvxFluentBindingDescription<TTarget, TSource> Bind<TTarget>(TTarget target) where TTarget : class
        {
            var description = new MvxFluentBindingDescription<TTarget, TSource>(target);
            _bindings.Add(() => description.Apply(_owner));
            return description;
        }

        public void Apply() => _bindings.ForEach(apply => apply());
    }

    public class MvxFluentBindingDescription<TTarget, TSource> where TTarget : class
    {
        private readonly TTarget _target;
        private string _targetProperty;
        private string _sourcePath;

        public MvxFluentBindingDescription(TTarget target)
        {
            _target = target;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetProperty)
        {
            _targetProperty = MvxExpression.MemberPath(targetProperty);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourcePath)
        {
            _sourcePath = MvxExpression.MemberPath(sourcePath);
            return this;
        }

        /// <summary>Binds the target's {Property}Property to the path below the owner's BindingContext (its view model).</summary>
        internal void Apply(object owner)
        {
            // Unlike MvvmCross, which binds through its own target bindings and has a default
            // target property when For is left out, this stub binds only Xamarin.Forms bindable
            // objects, through a public static field named after the For property plus "Property".
            var property = (BindableProperty)_target.GetType()
                .GetField(_targetProperty + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null);
            ((BindableObject)(object)_target).SetBinding(property, new Xamarin.Forms.Binding("BindingContext." + _sourcePath, source: owner));
        }
    }

    public class MvxTaskBasedBindingContext : IDisposable
    {
        /// <summary>
        /// Disposing does nothing in this stub, while the MvvmCross context clears its bindings
        /// when disposed.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
