/// <summary>
/// Components of a pooled object that want to know when it leaves or enters its pool.
/// </summary>
public interface IPoolCallback
{
    /// <summary>ObjectPoolHelper.Clone handed the object out.</summary>
    void OnCreateFromPool();

    /// <summary>ObjectPoolHelper.ReturnToPool is putting the object back.</summary>
    void OnReturnToPool();

    /// <summary>The pool handed the object out (active again).</summary>
    void OnPop();

    /// <summary>The pool took the object back (still active; deactivated next).</summary>
    void OnPush();
}
