/*
 * Holds a network task status, readable only through the status property.
 */
using UnityEngine;

public class EvravelNetworkTask
{
    private EvravelNetworkTaskStatus m_status;
    public  EvravelNetworkTaskStatus status => this.m_status;
}
