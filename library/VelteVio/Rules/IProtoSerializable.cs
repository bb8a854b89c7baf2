namespace VelteVio.Rules {
	/// <summary>
	/// Marks the rule types that are saved in protobuf form (actions, scores, match state).
	/// </summary>
	public interface IProtoSerializable {
	}
}
