/*
 * Adds nothing; it behaves exactly as AliceBasePopup does.
 */
using ScenarioEngine;
using Obnedor;
using UnityEngine;

public class CCallUnOpenPopup : AliceBasePopup
{
}
