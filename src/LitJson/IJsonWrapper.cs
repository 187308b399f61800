/*
 * WrapperFactory is a parameterless delegate that returns an IJsonWrapper instance.
 */
namespace LitJson
{
	public delegate IJsonWrapper WrapperFactory();
}
