namespace NntpApp {
	public delegate void DisabledFeatureRequestedHandler(DisabledFeature feature);
}
