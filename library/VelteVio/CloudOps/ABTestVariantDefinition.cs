/*
 * Serializable plain data holding a definition string and a variant string.
 */
using System;

using VelteVio.Foundation.Async;

namespace VelteVio.CloudOps
{
	[Serializable]
	public sealed class ABTestVariantDefinition
	{
		public string definition;
		public string variant;
	}
}
