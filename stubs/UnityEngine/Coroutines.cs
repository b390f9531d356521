// Stand-in for Unity's coroutine yield instructions and AsyncOperation (not the engine; a small player loop so
// the game runs under .NET). EngineHost resumes a coroutine when what it yielded is ready.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class YieldInstruction { }

public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner;
    internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal object wait;
    internal int waitFrame;
    internal double resumeAt;
    internal bool done;
}

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public abstract class CustomYieldInstruction
{
    public abstract bool keepWaiting { get; }
}

public sealed class WaitUntil : CustomYieldInstruction
{
    readonly Func<bool> predicate;
    public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    public override bool keepWaiting => !predicate();
}

public sealed class WaitWhile : CustomYieldInstruction
{
    readonly Func<bool> predicate;
    public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
    public override bool keepWaiting => predicate();
}

public class AsyncOperation : YieldInstruction
{
    Action<AsyncOperation> _completed;
    public bool isDone { get; private set; }
    // Like Unity, a handler added after completion runs at once.
    public event Action<AsyncOperation> completed
    {
        add { if (isDone) value(this); else _completed += value; }
        remove { _completed -= value; }
    }
    internal AsyncOperation Complete()
    {
        isDone = true;
        _completed?.Invoke(this);
        return this;
    }
}
