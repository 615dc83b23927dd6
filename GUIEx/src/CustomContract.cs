/*
 * Component whose fields describe one scripted contract, read by ContractGenerator to build one
 * arrival and departure.
 */
using Logic;
using UnityEngine;

public class CustomContract : MonoBehaviour {

    public Storage.Type  storageType;
    public int numContainer;

    public int  arrivalAtDay;
    public int  departureAtDay;
    public bool timedArrival;
    public bool timedDeparture;
    public bool preciousCargo;


    // Use this for initialization
    private void Start () {
    }
}
