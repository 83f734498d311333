using System;

namespace Obtanix
{
    /// <summary>
    /// PhotonView.RPC with the method itself instead of its name: the arguments are type-checked against
    /// the method, and PUN's RPC is sent by the method's name. A method whose last parameter is
    /// PhotonMessageInfo gets it from PUN.
    /// </summary>
    public static class PUNExtensions
    {
        public static void RPC(this PhotonView photonView, Action method, PhotonTargets targets)
        {
            photonView.RPC(method.Method.Name, targets);
        }

        public static void RPC<T1>(this PhotonView photonView, Action<T1> method, T1 arg1, PhotonTargets targets)
        {
            photonView.RPC(method.Method.Name, targets, arg1);
        }

        public static void RPC<T1, T2>(this PhotonView photonView, Action<T1, T2> method, T1 arg1, T2 arg2, PhotonTargets targets)
        {
            photonView.RPC(method.Method.Name, targets, arg1, arg2);
        }

        public static void RPC<T1, T2, T3>(this PhotonView photonView, Action<T1, T2, T3> method, T1 arg1, T2 arg2, T3 arg3, PhotonTargets targets)
        {
            photonView.RPC(method.Method.Name, targets, arg1, arg2, arg3);
        }

        public static void RPC<T1, T2, T3, T4>(this PhotonView photonView, Action<T1, T2, T3, T4> method, T1 arg1, T2 arg2, T3 arg3, T4 arg4, PhotonTargets targets)
        {
            photonView.RPC(method.Method.Name, targets, arg1, arg2, arg3, arg4);
        }

        public static void RPC<T1>(this PhotonView photonView, Action<T1, PhotonMessageInfo> method, T1 arg1, PhotonTargets targets)
        {
            photonView.RPC(method.Method.Name, targets, arg1);
        }

        public static void RPC<T1, T2>(this PhotonView photonView, Action<T1, T2, PhotonMessageInfo> method, T1 arg1, T2 arg2, PhotonTargets targets)
        {
            photonView.RPC(method.Method.Name, targets, arg1, arg2);
        }
    }
}
