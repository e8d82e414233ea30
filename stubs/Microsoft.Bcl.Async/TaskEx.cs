// Stand-in for the outside package Microsoft.Bcl.Async (not served by the registry here): only
// the members the tree calls, handing on to the framework's Task.
namespace System.Threading.Tasks
{
    public static class TaskEx
    {
        public static Task Run(Action action) => Task.Run(action);

        public static Task<TResult> Run<TResult>(Func<TResult> function) => Task.Run(function);
    }
}
