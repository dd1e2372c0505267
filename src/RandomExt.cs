/// <summary>
/// Seeded, replayable random numbers: Init with a recorded seed replays the same draws. Before
/// Init the generator seeds itself once from the clock.
/// </summary>
public static class RandomExt
{
	private static System.Random m_random;
	private static int m_seed;

	public static int Seed
	{
		get
		{
			EnsureInit();
			return m_seed;
		}
	}

	public static void Init(int seed)
	{
		m_seed = seed;
		m_random = new System.Random(seed);
	}

	// 0 <= result < maxExclusive.
	public static int Next(int maxExclusive)
	{
		EnsureInit();
		return m_random.Next(maxExclusive);
	}

	// min <= result < maxExclusive.
	public static int Range(int min, int maxExclusive)
	{
		EnsureInit();
		return m_random.Next(min, maxExclusive);
	}

	private static void EnsureInit()
	{
		if (m_random == null)
		{
			Init(System.Environment.TickCount);
		}
	}
}
