/// <summary>
/// Takes named calls with up to three int, long, bool or string arguments; every overload's body is
/// empty, so each call does nothing.
/// </summary>
class IphoneJavaEmulClass{
	public void Call( string funcName ){
	}
	public void Call( string funcName, string a1 ){
	}
	public void Call( string funcName, bool a1 ){
	}
	public void Call( string funcName, long a1, string a2 ){
	}
	public void Call( string funcName, string a1, string a2 ){
	}
	
	public void Call( string funcName, int a1, string a2, string a3 ){
	}
	
	public void Call( string funcName, int a1 ){
	}
}
