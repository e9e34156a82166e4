// Stand-in for Photon networking (PUN), a game's server, not rebuilt: one local player and no other
// client. An RPC to the local player runs its [PunRPC] method on the view's GameObject at once; one
// bound for another client is written to the log.
using System;
using UnityEngine;

public static class PhotonNetwork
{
    public static bool offlineMode;
    public static PhotonPlayer player = new PhotonPlayer { NickName = "local" };
    public static bool isMasterClient;
}

public class PhotonPlayer
{
    public string NickName;
}

public enum PhotonTargets { Others }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class PhotonView : Component
{
    public PhotonPlayer owner;
    public bool isSceneView;

    public bool isMine => owner == PhotonNetwork.player;

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        log(methodName, target.ToString(), parameters);
    }

    public void RPC(string methodName, PhotonPlayer target, params object[] parameters)
    {
        if (target != PhotonNetwork.player)
        {
            log(methodName, target?.NickName, parameters);
            return;
        }
        foreach (Component c in gameObject._components.ToArray())
        {
            EngineLoop.find(c.GetType(), methodName, parameters.Length, true)?.Invoke(c, parameters);
        }
    }

    void log(string methodName, string target, object[] parameters)
    {
        Debug.Log("PhotonView " + name + ": RPC " + methodName + "(" + string.Join(", ", parameters) + ") sent to " + target);
    }
}
