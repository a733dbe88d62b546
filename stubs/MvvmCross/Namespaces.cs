// Stand-in for MvvmCross: shared helpers, and the namespaces the app imports without using their members.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Xamarin.Forms;

namespace MvvmCross.Base
{
    internal static class MvxMainThread
    {
        /// <summary>Runs inline on the main thread (or before Forms is set up), else posts to it.</summary>
        internal static void Run(Action action)
        {
            bool post;
            try { post = Device.IsInvokeRequired; }
            catch (InvalidOperationException) { post = false; }
            if (post)
                Device.BeginInvokeOnMainThread(action);
            else
                action();
        }
    }

    internal static class MvxAssemblies
    {
        /// <summary>The loaded assemblies that reference this one: where pages and link routes live.</summary>
        internal static IEnumerable<Assembly> Referencing()
        {
            var name = typeof(MvxAssemblies).Assembly.GetName().Name;
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.Name == name));
        }
    }

    internal static class MvxExpression
    {
        /// <summary>"A.B" for x => x.A.B (or () => this.A.B); a boxing conversion is skipped.</summary>
        internal static string MemberPath(LambdaExpression expression)
        {
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            var names = new List<string>();
            for (var member = body as MemberExpression; member != null; member = member.Expression as MemberExpression)
                names.Insert(0, member.Member.Name);
            return string.Join(".", names);
        }
    }
}

namespace MvvmCross.Logging { internal static class Namespace { } }

namespace MvvmCross.Localization { internal static class Namespace { } }

namespace MvvmCross.Binding.Extensions { internal static class Namespace { } }
