/*
 * Shows an upgrade's name and description on two UI texts and keeps that upgrade in a public
 * field.
 */
using UnityEngine;
using UnityEngine.UI;

public class Card : MonoBehaviour {

    public Text title;
    public Text desc;

    public Runtime.Upgrade upgrade;

    public void Generate( Runtime.Upgrade u ) {

        upgrade = u;
        title.text = u.name;
        desc.text = u.desc;

    }// GENERATE

}// CLASS CARD
