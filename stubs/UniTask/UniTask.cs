// Stand-in for UniTask (Cysharp.Threading.Tasks): async return types over System.Threading.Tasks, and awaiting engine operations.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks.CompilerServices;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// This type wraps a Task, so it can be awaited more than once, which UniTask does not allow.
    /// </summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        readonly Task task;

        public UniTask(Task task) { this.task = task; }

        public TaskAwaiter GetAwaiter() => (task ?? Task.CompletedTask).GetAwaiter();

        // Game time (Time.deltaTime), as UniTask's default delay.
        public static UniTask Delay(int millisecondsDelay)
        {
            float left = millisecondsDelay / 1000f;
            return Frames(() => (left -= Time.deltaTime) <= 0);
        }

        // Resumes after the next engine frame.
        public static UniTask Yield() => Frames(() => true);

        static UniTask Frames(Func<bool> done)
        {
            var tcs = new TaskCompletionSource();
            Action tick = null;
            tick = () =>
            {
                if (!done()) return;
                EngineHost.OnFrame -= tick;
                tcs.SetResult();
            };
            EngineHost.OnFrame += tick;
            return new UniTask(tcs.Task);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        readonly Task<T> task;

        public UniTask(Task<T> task) { this.task = task; }

        /// <summary>
        /// A default UniTask&lt;T&gt; holds no task, so awaiting it throws NullReferenceException
        /// here, whereas UniTask completes it with default(T).
        /// </summary>
        public TaskAwaiter<T> GetAwaiter() => task.GetAwaiter();
    }

    // An async method that nobody awaits; an exception it throws is logged.
    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }

    public static class UnityAsyncExtensions
    {
        public static AsyncOperationAwaiter GetAwaiter(this AsyncOperation asyncOperation) => new AsyncOperationAwaiter(asyncOperation);
    }

    // Completes on the loop thread, in the first frame that finds the operation done.
    public readonly struct AsyncOperationAwaiter : INotifyCompletion
    {
        readonly AsyncOperation op;

        public AsyncOperationAwaiter(AsyncOperation op) { this.op = op; }

        public bool IsCompleted => op.isDone;

        public void GetResult() { }

        public void OnCompleted(Action continuation)
        {
            AsyncOperation o = op;
            Action tick = null;
            tick = () =>
            {
                if (!o.isDone) return;
                EngineHost.OnFrame -= tick;
                continuation();
            };
            EngineHost.OnFrame += tick;
        }
    }
}

namespace Cysharp.Threading.Tasks.CompilerServices
{
    public struct AsyncUniTaskMethodBuilder
    {
        AsyncTaskMethodBuilder b;
        public static AsyncUniTaskMethodBuilder Create() => default;
        public UniTask Task => new UniTask(b.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => b.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => b.SetStateMachine(stateMachine);
        public void SetResult() => b.SetResult();
        public void SetException(Exception exception) => b.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => b.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => b.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        AsyncTaskMethodBuilder<T> b;
        public static AsyncUniTaskMethodBuilder<T> Create() => default;
        public UniTask<T> Task => new UniTask<T>(b.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => b.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => b.SetStateMachine(stateMachine);
        public void SetResult(T result) => b.SetResult(result);
        public void SetException(Exception exception) => b.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => b.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => b.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct AsyncUniTaskVoidMethodBuilder
    {
        AsyncTaskMethodBuilder b;
        public static AsyncUniTaskVoidMethodBuilder Create() => default;
        public UniTaskVoid Task => default;
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => b.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => b.SetStateMachine(stateMachine);
        public void SetResult() => b.SetResult();

        public void SetException(Exception exception)
        {
            Debug.LogException(exception);
            b.SetResult();
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => b.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => b.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }
}
