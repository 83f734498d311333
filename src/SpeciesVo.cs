/// <summary>
/// Read-only stat record: the constructor sets the id and four stats, and nothing else in the class
/// writes them, so the values stay fixed after construction.
/// </summary>
public class SpeciesVo
{
	private readonly int _stamina;
	private readonly int _recovery;
	private readonly int _speed;
	private readonly int _power;

	public SpeciesVo(SpeciesId id, int sta, int rec, int sp, int pow)
	{
		Id = id;
		_stamina = sta;
		_recovery = rec;
		_speed = sp;
		_power = pow;
	}


	public SpeciesId Id { get; private set; }

	public int Stamina
	{
		get
		{
			return _stamina;
		}
	}

	public int Recovery
	{
		get
		{
			return _recovery;
		}
	}

	public int Speed
	{
		get
		{
			return _speed;
		}
	}

	public int Power
	{
		get
		{
			return _power;
		}
	}
}
