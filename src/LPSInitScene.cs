/*
 * Bootstrap scene: it keeps the _inits object alive across scene loads, registers every configured
 * pet and room with LPSGameManager, then moves to the start menu and sets up analytics.
 * Registration has to come before the start menu loads, because later scenes look rooms and pets
 * up through the manager.
 */
using Jalvanor.Thylacine.Commons.Managers;
using UnityEngine;

public class LPSInitScene : MonoBehaviour
{
    public GameObject _inits;
    public System.Collections.Generic.List<LPSPet> _pets = new System.Collections.Generic.List<LPSPet>();
    public System.Collections.Generic.List<LPSRoom> _rooms = new System.Collections.Generic.List<LPSRoom>();
    
    void Awake()
    {
        DontDestroyOnLoad(_inits);
      
        foreach (LPSPet pet in _pets)
        {
            LPSGameManager.Singleton.AddPet(pet);
        }
        foreach (LPSRoom room in _rooms)
        {
            LPSGameManager.Singleton.AddRoom(room);
        }

        AppManager.Singleton.LoadScene("scene_LPS_start_menu");

        EasyAnalytics.Instance.trackerWithTrackingId("UA-00000000-0");
        //override the dispatch period
        EasyAnalytics.Instance.setDispatchPeriod(30);
    }

}
