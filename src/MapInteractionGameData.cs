/*
 * Holds interaction game data in four GeneralInteraction lists, one each for characters, items,
 * environment and corpses, plus an integer-to-integer name map.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapInteractionGameData
{   
    //Interactions
    public List<GeneralInteraction> CharacterInteractions;
    public List<GeneralInteraction> ItemInteractions;
    public List<GeneralInteraction> EnvironmentInteractions;
    public List<GeneralInteraction> CorpseInteractions;
    public Dictionary<int, int> InteractionNameMap;
}
