using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Assets.TK2DEasyBinding.Bindings;
using UnityEngine;

namespace Assets.TK2DEasyBinding.Core
{
    /// <summary>
    /// Sets the scene's bindings by the path of a bound member: () => RateUsView.Title sets every
    /// tk2dBinding under an EasyBindingRoot whose Path is "RateUsView.Title". Each binding is
    /// initialised once, when the bindings are first used.
    /// </summary>
    public class EasyBinding : EasySingleton<EasyBinding>
    {
        private Dictionary<string, tk2dBinding> bindings;

        private Dictionary<string, tk2dBinding> Bindings
        {
            get
            {
                if (bindings != null) return bindings;

                bindings = new Dictionary<string, tk2dBinding>();
                foreach (var root in FindObjectsOfType<EasyBindingRoot>())
                {
                    foreach (var binding in root.GetComponentsInChildren<tk2dBinding>(true))
                    {
                        binding.Init();
                        if (bindings.ContainsKey(binding.Path)) bindings[binding.Path].Add(binding);
                        else bindings.Add(binding.Path, binding);
                    }
                }
                return bindings;
            }
        }

        /// <summary>"Class.Member" of the member that the expression reads.</summary>
        public static string PathOf(Expression<Func<object>> expression)
        {
            var unary = expression.Body as UnaryExpression;
            var body = unary != null ? unary.Operand : expression.Body;
            var member = ((MemberExpression) body).Member;
            return member.DeclaringType.Name + "." + member.Name;
        }

        public void Set(Expression<Func<object>> path, object value)
        {
            Bindings[PathOf(path)].SetAll(value);
        }

        public void SetText(Expression<Func<object>> path, string text)
        {
            Set(path, text);
        }

        public void SetVisible(Expression<Func<object>> path, bool visible)
        {
            Set(path, visible);
        }

        public void SetOnClick(Expression<Func<object>> path, Action action)
        {
            Set(path, action);
        }

        public void Close(Expression<Func<object>> path)
        {
            SetVisible(path, false);
        }

        /// <summary>The transform of the first binding on the path.</summary>
        public Transform Transform(Expression<Func<object>> path)
        {
            return Bindings[PathOf(path)].transform;
        }
    }
}
