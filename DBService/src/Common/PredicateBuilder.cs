using System;
using System.Linq;
using System.Linq.Expressions;

namespace DBService.Common
{
    /// <summary>
    /// 用法举例
    /// LiteDNIDataContext context = new LiteDNIDataContext();
    ///    Expression<Func<DbNodePrivilege, bool>> predicate = PredicateBuilder.False<DbNodePrivilege>();
    ///    predicate =predicate.Or(NodePrivilege => (NodePrivilege.NodeId == 2));
    ///    predicate = predicate.Or(NodePrivilege => (NodePrivilege.NodeId == 1));    
    ///	   
    ///	  
    ///理解
    ///    Expression<Func<DbNodePrivilege, bool>> _1Expression = p => p.NodeId == 1;
    ///	   Expression<Func<DbNodePrivilege, bool>> _2Expression = p => p.NodeId == 2;
    ///    
    ///     Expression<Func<DbNodePrivilege, bool>> expression = _2Expression.Or(_1Expression);
    ///     等于(p=1or2)
    ///     定义一个参数p，其参数的类型是DbNodePrivilege(用于扩充table)，以p为参数构造一个表达式树返回
    ///     以p为参数构造一个p.NodeId == 1,就是ps.NodeId == 1的表达式树
    ///     p.NodeId == 1 or p.NodeId == 2 三个条件组合成一个新的条件 返回新表达式
    /// </summary>
    public static class PredicateBuilder
    {
        //常用True和False作为种子，然后根据传入的判断条件，
        //动态拼接一组and或者or的表达式树
        public static Expression<Func<T, bool>> True<T>() { return f => true; }
        /// <summary>
        /// False is the seed for Or chains and True the seed for And chains, so the seed does not
        /// change the result.
        /// </summary>
        public static Expression<Func<T, bool>> False<T>() { return f => false; }
 
        public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> expr1,
                                                            Expression<Func<T, bool>> expr2)
        {
            // The second lambda is invoked with the first one's parameters, so the combined lambda
            // keeps a single parameter.
            var invokedExpr = Expression.Invoke(expr2, expr1.Parameters.Cast<Expression>());
            // Expression.Or is the non-short-circuit form, so both sides are always evaluated.
            return Expression.Lambda<Func<T, bool>>
                  (Expression.Or(expr1.Body, invokedExpr), expr1.Parameters);
        }


        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> expr1,
                                                                        Expression<Func<T, bool>> expr2)
        {
            // Expression.And likewise evaluates both sides.
            var invokedExpr = Expression.Invoke(expr2, expr1.Parameters.Cast<Expression>());
            return Expression.Lambda<Func<T, bool>>
                  (Expression.And(expr1.Body, invokedExpr), expr1.Parameters);
        }
    }
}
