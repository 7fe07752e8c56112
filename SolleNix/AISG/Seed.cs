/*
 * Seed wraps a char array, and Seeds keeps a list of them.
 */
using System;
using System.Collections.Generic;

namespace SolleNix.AISG
{
	public class Seed
	{
		public Seed(int size)
		{
			_seed = new Char[size];
		}

		private Char[] _seed ;

		public Char[] seed {
			get { return _seed; }
			set { _seed = value; }
		}

	}

	class Seeds
	{
		public IList<Seed> seeds = new List<Seed>();

		public Seeds()
		{
		}

		/// <summary>
		/// Copies references, not contents, so both lists share the same Seed objects; a null dst
		/// is created first, and dst's previous entries are cleared.
		/// </summary>
		public static void Copy(Seeds src, ref Seeds dst)
		{
			if (dst == null) {
				dst = new Seeds();
			}
			dst.seeds.Clear();
			foreach (Seed seed in src.seeds) {
				dst.seeds.Add(seed);
			}
		}

		/// <summary>
		/// The new seed is zero-filled and already in the list; fill it through the returned
		/// object.
		/// </summary>
		public Seed AddItem(int size)
		{
			Seed new_seed = new Seed(size);
			seeds.Add(new_seed);
			return new_seed;
		}

		public void AddItem(byte[] new_seed)
		{
			Seed seed = new Seed(new_seed.Length);
			Array.Copy(new_seed, seed.seed, new_seed.Length);
			seeds.Add(seed);
		}
	}
}
