/*
 * A component that only stores an FTP address string, empty by default.
 */
using UnityEngine;

public class FTPAddress : MonoBehaviour
{
	public string _ftpAddress = string.Empty;
}
