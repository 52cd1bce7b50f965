using System;
using UnityEngine;

/// <summary>
/// Global kill broadcast. Listeners stay subscribed until they remove themselves.
/// </summary>
public static class KillNotifier
{
    /// <summary>
    /// Notify any observer, when an enemy is killed.
    /// Just append onEnemyKilled += yourevent 
    /// and react upon enemy has been killed
    /// </summary>
    public static event EventHandler onEnemyKilled = delegate { };

    /// <summary>
    /// Call from outside to notify every observer
    /// about the enemies death
    /// </summary>
    public static void enemyKilled()
    {
        // The event starts as an empty delegate, so raising it with no subscribers is still valid.
        onEnemyKilled(null, new EventArgs());
    }
}
