/*
 * Chains input filters in front of an ITouchHandler. Wrapping a handler that is itself a
 * middleware makes the new one its parent, so events flow from the outermost parent, the Root,
 * down through each target. Only the Root subscribes to TouchInputReceiver, while Register and
 * Unregister spread along the chain in both directions. Example: new B(new A(handler)) delivers
 * input to B, then A, then handler, and A.Root is B.
 */
using UnityEngine;

public abstract class TouchMiddleware : ITouchHandler
{
    private bool registered;

    protected TouchMiddleware parent;
    protected ITouchHandler target;

    protected TouchMiddleware(ITouchHandler target)
    {
        this.target = target;
        var middleware = target as TouchMiddleware;
        if (middleware != null)
            middleware.Chain(this);
    }

    #region ITouchHandler implementation
    /// <summary>
    /// A cleared target, as Chain leaves on a former parent, makes that middleware drop out of the
    /// receiver on its next event.
    /// </summary>
    void ITouchHandler.HandleTouch(Vector3 screenPoint, int touchId, TouchState state)
    {
        if (target == null)
        {
            Unregister();
            return;
        }
        HandleTouch(screenPoint, touchId, state);
    }
    #endregion

    #region Properties
    public bool Registered
    {
        get { return registered; }
    }

    public TouchMiddleware Root
    {
        get
        {
            TouchMiddleware middleware = parent;
            if (middleware == null)
                return this;
            while (middleware.parent != null)
                middleware = middleware.parent;

            return middleware;
        }
    }

    public TouchMiddleware Parent
    {
        get { return parent; }
    }

    public ITouchHandler BaseTarget
    {
        get { return target; }
    }
    #endregion

    #region Link helpers
    /// <summary>
    /// Detaches from any earlier parent by clearing that parent's target, then links to the new
    /// parent and matches its registration state.
    /// </summary>
    private void Chain(TouchMiddleware newParent)
    {
        if (parent == newParent)
            return;

        if (parent != null)
        {
            parent.target = null;
            parent = null;
        }

        if (registered)
            Unregister();

        parent = newParent;

        if (parent == null)
            return;

        parent.target = this;

        if (parent.registered)
            Register();
    }
    #endregion

    protected virtual void HandleTouch(Vector3 screenPoint, int touchId, TouchState state)
    {
        target.HandleTouch(screenPoint, touchId, state);
    }

    #region Register/unregister
    /// <summary>
    /// The registered flag is set before the parent is asked, which stops the upward and downward
    /// calls from recursing forever. A root without a target does not register.
    /// </summary>
    public virtual void Register()
    {
        if (registered)
            return;

        if (parent == null)
        {
            if (target == null)
                return;

            TouchInputReceiver.Register(this);
        }

        var middleware = target as TouchMiddleware;
        if (middleware != null)
            middleware.Register();

        registered = true;
        if (parent != null)
            parent.Register();
    }

    /// <summary>
    /// Unregistering any link unregisters the whole chain, including both inner targets and outer
    /// parents.
    /// </summary>
    public virtual void Unregister()
    {
        if (!registered)
            return;

        if (parent == null)
        {
            TouchInputReceiver.Unregister(this);
        }

        var middleware = target as TouchMiddleware;
        if (middleware != null)
            middleware.Unregister();

        registered = false;
        if (parent != null)
            parent.Unregister();
    }
    #endregion
}
