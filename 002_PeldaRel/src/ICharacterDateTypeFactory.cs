/*
 * Contract for applying a LitJson table's data onto a VisionFileCharacter.
 */
using LitJson;
public interface ICharacterDateTypeFactory
{
	void Process(JsonData table, VisionFileCharacter file);
}
