// A plain stand-in for the ad service: it shows no ad, it prints the placement that the game asked for.
using System;
using UnityEngine;

public class allAds : MonoBehaviour {
	public const string PACKAGE_NAME = "com.example.carparking";
	public const string MORE_APPS_URL = "https://example.com/more-games";

	public void showAllAds (string placement) {
		Console.WriteLine ("ad: " + placement);
	}
}
