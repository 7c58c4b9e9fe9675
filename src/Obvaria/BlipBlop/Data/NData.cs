/*
 * Message payloads implementing iMessage, each a class of public fields with no behaviour. Blop
 * counts, the blip multiplier and the storage vault's size and content use ScottGarland's
 * BigInteger. Auto-blip speed is a float; level, prestige and vault-emptied click counts are ints.
 * NBlipTriggered carries no data.
 */
using ScottGarland;
using Sirenix.OdinInspector;
using UnityEngine;

using SollaVik;

namespace Obvaria.BlipBlop.Data {
	public class NNumLifetimeBlopsChanged : iMessage {
		public BigInteger numBlops;
	}

    public class NNumTotalBlopsChanged : iMessage {
		public BigInteger numBlops;
	}

	public class NNumBlopsChanged : iMessage {
		public BigInteger numBlops;
		public BigInteger change;
	}

	public class NNumStorageBlopsChanged : iMessage {
		public BigInteger numStorageBlops;
	}


	public class NBlipMultiplierChanged : iMessage {
		public BigInteger multiplier;
	}

	public class NAutoBlipSpeedChanged : iMessage {
		public float clicksPerSecond;
	}

	public class NStorageStorageVaultSizeChanged : iMessage {
		public BigInteger size;
	}

	public class NStorageStorageVaultContentChanged : iMessage {
		public BigInteger numBlops;
	}

	public class NBlipTriggered : iMessage {
	}

	public class NStorageVaultEmptied : iMessage {
		public int numClicks;
	}

	public class NLevelChanged : iMessage {
		public int level;
	}

	public class NPrestigeRankChanged : iMessage {
		public int prestige;
	}
}
