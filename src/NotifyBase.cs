/*
 * Counts nested BeginUpdate/EndUpdate pairs and lets OnChanged raise Changed only when no update
 * is open, so a batch of edits notifies once at its outermost end.
 */
using System;

public class NotifyBase
{
    protected int notifyChanged;

    public EventHandler<EventArgs> Changed;

    public NotifyBase()
    {
    }

    public void BeginUpdate()
    {
        notifyChanged++;
    }

    public void EndUpdate(bool notify)
    {
        notifyChanged--;
        if (notify)
            OnChanged();
    }

    public void EndUpdate()
    {
        EndUpdate(true);
    }

    protected void OnChanged()
    {
        if (notifyChanged == 0 && Changed != null)
            Changed(this, EventArgs.Empty);
    }
}
