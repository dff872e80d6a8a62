namespace QualaDex.Core
{
}
