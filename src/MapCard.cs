/// <summary>
/// A card in the map hand or being drawn, made from its spec.
/// </summary>
public class MapCard {
	public enum Type {
		Movement,
		Event,
		Battle,
		Explore,
		ResponseAny,
		ResponseBattle,
		ResponseSingle
	}

	public MapCardSpec spec;
	public MapCardUI ui;

	public MapCard(MapCardSpec spec) {
		this.spec = spec;
	}
}
