/*
 * Receives a machine's RPCs: the shift and damage calls forward to the statusManagement on the
 * same GameObject, sendDam and sendHit raise global UI flags, and sendSe plays a damage sound.
 */
using UnityEngine;

//  オンラインプレイ用の送信・受信スクリプト 受信したらとなりのstatusManagementに渡す
public class photonSender : MonoBehaviour
{
    public PhotonView _pv;

    [PunRPC]
    void syncReverseShift(bool isMain)
    {
        // Without a statusManagement on this object, GetComponent gives null and the call throws.
        GetComponent<statusManagement>().syncShift(isMain);
    }

    [PunRPC]
    void sendDamage(int d, Vector3 v, float w)
    {
        GetComponent<statusManagement>().applyDamage(d, v, w);
    }

    [PunRPC]
    void sendDamageVirus(int d, Vector3 v, float w, bool vr)
    {
        GetComponent<statusManagement>().applyDamageVirus(d, v, w, vr);
    }

    [PunRPC]
    void sendDam()
    {
        commonVariables._uiDam = true;
    }

    [PunRPC]
    void sendHit()
    {
        commonVariables._uiHit = true;
    }

    //  4番はダメージ音 trueなら大きい方
    [PunRPC]
    void sendSe(int se, bool large)
    {
        battleSoundsController _sound = GetComponent<battleSoundsController>();
        // Any se value other than 4 plays nothing.
        if (se == 4)
        {
            if (large)
            {
                _sound._damageLarge.Play();
            }
            else
            {
                _sound._damage.Play();
            }
        }
    }
}
