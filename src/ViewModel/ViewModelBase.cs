/*
 * Base for view models that raise PropertyChanged either by name or from a lambda such as () =>
 * Name, whose member name is taken from the expression tree.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace Dial.PlugIns.Gold.Offline.ViewModel
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected virtual void RaisePropertyChanged<TProperty>(Expression<Func<TProperty>> property)
        {
            this.RaisePropertyChanged(this.GetMemberInfo(property).Name);
        }

        private MemberInfo GetMemberInfo(Expression expression)
        {
            var lambda = (LambdaExpression) expression;
            MemberExpression memberExpression;
            // A conversion, such as a value-type property read where TProperty is object, wraps
            // the member in a UnaryExpression whose operand holds it; any other body shape throws
            // InvalidCastException.
            if (lambda.Body is UnaryExpression)
            {
                memberExpression = (MemberExpression) ((UnaryExpression) lambda.Body).Operand;
            }
            else
            {
                memberExpression = (MemberExpression) lambda.Body;
            }
            return memberExpression.Member;
        }
    }
}
