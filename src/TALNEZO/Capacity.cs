/*
 * Plain holder of eight integer counts, one per resource or unit kind, with no logic.
 */
namespace TALNEZO {

	public class Capacity
	{
		public Capacity ()
		{

		}

		public int coin { get; set; }
		public int cube { get; set; }
		public int donku { get; set; }
		public int builder{ get; set; }
		public int def_troop{ get; set; }
		public int atk_troop{ get; set; }
		public int sphere{ get; set; }
		public int prison{ get; set; } 
	}
}
